/*
 * Holds an inventory list, a goldmark count and an update flag. Init resets them, and
 * FetchInventoryItemsFromServer only sets the flag, returning early if it is already set.
 */
using System.Collections;
using SimpleJSON;

class UserInventory {

	ArrayList inventoryItems;
	bool runningUpdate;
	int goldmarks;
	
	public UserInventory()
	{

	}
	
	public void Init ()
	{
		inventoryItems = null;
		goldmarks = 0;
		
		runningUpdate = false;
	}
	
	public void FetchInventoryItemsFromServer ()
	{
		if (runningUpdate)
			return;
		runningUpdate = true;
	}

	public void RequestInventoryItemsCompletedWithUserCredentials ()
	{

	}
	
	public void RequestInventoryItemsDidFailWithUserCredentials ()
	{
	
	}
}
