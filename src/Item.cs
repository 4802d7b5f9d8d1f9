using System.Collections;
using UnityEngine;

/// <summary>
/// Something on the board; the board keeps where it stands.
/// </summary>
public class Item {

	public ItemType itemType;

	public Item() {
	}

	public virtual Hashtable ToHashtable() {
		Hashtable ht = new Hashtable();
		ht["type"] = itemType.ToString();
		return ht;
	}
}
