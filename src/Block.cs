/*
 * An Item subclass marked as ItemType.Block; both constructors set only the type, and
 * serialisation defers to Item.
 */
using System.Collections;
using UnityEngine;

public class Block : Item {

	public Block() : base() {
		itemType = ItemType.Block;
	}

	public Block(Hashtable ht) : base() {
		itemType = ItemType.Block;
	}

	public override Hashtable ToHashtable() {
		return base.ToHashtable();
	}
	
}
