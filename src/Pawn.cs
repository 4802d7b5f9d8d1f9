/*
 * A board item of type Pawn that carries a color number, read from and written to a Hashtable
 * under "color".
 */
using System.Collections;
using UnityEngine;

public class Pawn : Item {

	public int color;

	public Pawn(int color) : base() {
		itemType = ItemType.Pawn;
		this.color = color;
	}

	public Pawn(Hashtable ht) : this((int)UVUtil.ToLong(ht["color"])) {
	}

	public override Hashtable ToHashtable() {
		Hashtable ht = base.ToHashtable();
		ht["color"] = color;
		return ht;
	}
}
