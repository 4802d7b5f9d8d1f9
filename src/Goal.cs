using System.Collections;
using UnityEngine;

/// <summary>
/// A floor tile that a pawn of the same colour has to stand on.
/// </summary>
public class Goal : Item {

	public int color;

	public Goal(int color) : base() {
		itemType = ItemType.Goal;
		this.color = color;
	}

	public Goal(Hashtable ht) : this((int)UVUtil.ToLong(ht["color"])) {
	}

	public override Hashtable ToHashtable() {
		Hashtable ht = base.ToHashtable();
		ht["color"] = color;
		return ht;
	}
}
