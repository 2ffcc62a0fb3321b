/*
 * Holds a server-sent inventory as item id to count pairs, filled by InventoryDecoder;
 * GetAmountOfItem tells a missing item (-1) from a stored count.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Inventory : PersistantState {

    // item id -> item count
    public Dictionary<int, int> _dictionary;
	
	public Inventory() {
	    _dictionary = new Dictionary<int, int>();
  	}
	
	public int GetAmountOfItem(int itemId) {
		int amount;
		// A missing item yields -1.
		return _dictionary.TryGetValue(itemId, out amount) ? amount : -1;
	}

	public override string ToString() {
			return String.Format("< {0}: {1}>", GetType(), _dictionary);
	}
}
