/*
 * Reads the server hash and timestamp longs, an item count, then that many item id and count int
 * pairs; a repeated item id keeps its last count.
 */
using UnityEngine;

public class InventoryDecoder: ISpecificStateDecoder {
	public InventoryDecoder() {
	}
	
	
	public PersistantState ConsumeState(BinaryMelmeraReader data, int protocolMajorVersion, int protocolMinorVersion) {
		Inventory i = new Inventory();
		i.serverHash = data.ConsumeLong();
		i.timestamp = data.ConsumeLong();
	
		int count = data.ConsumeInt();
		for(int j=0; j<count; j++) {
			int itemId = data.ConsumeInt();
			int insCount = data.ConsumeInt();
			i._dictionary[itemId] = insCount;
		}
		return i;
	}
}
