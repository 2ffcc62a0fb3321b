/*
 * Holds the client's copy of one game, with one field per server substate plus the map geometry,
 * and applies server updates to it. ImportUpdate stores each received substate and broadcasts
 * "OnStateChanged" with its type. Map, army and single-province updates go through ImportMap,
 * ImportArmyState and ImportProvinceState, which keep province visibility, Province._provinceState
 * and each province's garrison army (RecalcGarrisonArmies) consistent. gameMetaInfo.nationID
 * identifies the local player for visibility, messages and CurrentPlayer, so it must be set before
 * those run.
 */
using System.Collections;
using System.Collections.Generic;

/**
 * Wrapper class that encapsulates a map and the current map state.
 */
public class GameState: PersistantState {
	public GameMetaInfo gameMetaInfo; // we store this so we cane serialize it with the game state, 
									  // so we can recreate the instance when we de serialize the game state
	
	/* states */
	public PremiumState premiumState;
	public Inventory inventory;
	public MapInfoState mapInfoState;
	public ModState modState;
	public PersistantState persistantState;
	public StatisticState statisticState;
	public TutorialState tutorialState;
	public UserOptions userOptions;
	public SpyState spyState;

	public Map map;
	public MapState mapState;
	public DiplomacyState diplomacyState;
	public ArmyState armyState;
	public PlayerState playerState;
	public GameInfoState gameInfoState;
	public NewspaperState newspaperState;

	
	public ArrayList simulatedArmies; // only used for simulation
	public bool clearSimulationOnNextUpdate;
	
	public ArrayList gameStateChangeListeners;

	/// <summary>
	/// Leaves every field null, including gameMetaInfo, which ImportMap and ImportProvinceState
	/// dereference.
	/// </summary>
	public GameState() {
	}
	
	/// <summary>
	/// Only inventory and modState start non-null; the other substates stay null until ImportUpdate
	/// delivers them.
	/// </summary>
	public GameState(GameMetaInfo gameMetaInfo) {
		this.gameMetaInfo = gameMetaInfo;
		inventory = new Inventory();
		modState = new ModState();
	}
	

	/// <summary>
	/// Replaces one province's state. mapState must already hold a state for state._locationId,
	/// since the old owner, garrison id and visibility are read from it without a null check.
	/// </summary>
	public void ImportProvinceState(ProvinceState state) {
		ProvinceState oldState = mapState.ProvinceStateWithId(state._locationId);
		int oldOwner = oldState._ownerId;
		int oldGarrison = oldState._stationaryArmyId;
		bool oldVisible = oldState._visible;

		// Stored before visibility is recalculated so the recalculation sees the new owner.
		mapState.SetProvinceState(state, state._locationId);
		
		// Keeps the map's Province pointing at the new state object; ids missing from the map are
		// skipped.
		Province province = map.ProvinceWithId(state._locationId);
		if(province != null) {
			province._provinceState = state;
		}
		
		if(oldOwner != state._ownerId) {
			// Tricky, we must recalculate province visibility if the province has changed hands.
			// Note that province visibility is not sent by the server, because that would
			// make it vulnerable to cheating.
			mapState.RecalcVisibilityForPlayer(gameMetaInfo.nationID, map);
		}
		else {
			// No change in ownership, we keep the visibility we have for this territory
			state._visible = oldVisible;
		}

		// Garrison links are rebuilt for every province, which also fills the new state's
		// _garrison.
		if (armyState != null) 
			RecalcGarrisonArmies();
		
 		// Broadcast last, so listeners see the updated visibility and garrisons.
 		Messenger<GameState,GameStateType>.Broadcast("OnStateChanged", this,  GameStateType.STATE_TYPE_PROVINCE_STATE); 
	}

	/// <summary>
	/// Entries are applied in the dictionary's enumeration order, with one broadcast per applied
	/// substate; types whose case does nothing leave their fields unchanged.
	/// </summary>
	public void ImportUpdate(Dictionary<GameStateType, PersistantState> update) {
		foreach(KeyValuePair<GameStateType, PersistantState> entry in update) {
			if (entry.Value == null) {
			}		    
		}
		foreach(KeyValuePair<GameStateType, PersistantState> entry in update) {
			GameStateType key = entry.Key;

			switch (key) {
	        	case GameStateType.STATE_TYPE_COMPLETE_WRAPPER:
	          		// should never happen
	          		break;
	        	case GameStateType.STATE_TYPE_PLAYER:
	          		playerState = (PlayerState)entry.Value;
	          		Messenger<GameState, GameStateType>.Broadcast("OnStateChanged", this, GameStateType.STATE_TYPE_PLAYER); 
	          		break;
	        	case GameStateType.STATE_TYPE_NEWSPAPER:
	          		newspaperState = (NewspaperState)entry.Value;
	          		Messenger<GameState, GameStateType>.Broadcast("OnStateChanged", this, GameStateType.STATE_TYPE_NEWSPAPER);
	          		break;
	        	// ImportMap swaps in the new map data and relinks visibility, garrisons and
	        	// province states before listeners hear of it.
	        	case GameStateType.STATE_TYPE_MAP:
					ImportMap((MapAndMapState)entry.Value);
	          		Messenger<GameState, GameStateType>.Broadcast("OnStateChanged", this, GameStateType.STATE_TYPE_MAP);
	          		break;
	        	case GameStateType.STATE_TYPE_RESOURCE:
					// nothing to do...
	          		break;
	        	case GameStateType.STATE_TYPE_DIPLOMACY:
	          		diplomacyState = (DiplomacyState)entry.Value;
	          		Messenger<GameState, GameStateType>.Broadcast("OnStateChanged", this, GameStateType.STATE_TYPE_DIPLOMACY);
		  			break;
	        	case GameStateType.STATE_TYPE_ARMY:
		  			ImportArmyState((ArmyState)entry.Value);
	          		Messenger<GameState, GameStateType>.Broadcast("OnStateChanged", this, GameStateType.STATE_TYPE_ARMY);
	          		break;
	        	case GameStateType.STATE_TYPE_SPY:
	          		spyState = (SpyState)entry.Value;
	          		Messenger<GameState, GameStateType>.Broadcast("OnStateChanged", this, GameStateType.STATE_TYPE_SPY);
	          		break;
	        	case GameStateType.STATE_TYPE_MAP_INFO:
          			// nothing to do here
	          		break;
	        	case GameStateType.STATE_TYPE_ADMIN:
	          		break;
	        	case GameStateType.STATE_TYPE_STATISTIC:
          			// nothing to do here
            		break;
	        	case GameStateType.STATE_TYPE_MOD:
	          		modState = (ModState)entry.Value;
	          		Messenger<GameState, GameStateType>.Broadcast("OnStateChanged", this, GameStateType.STATE_TYPE_MOD);
	          		break;
	        	case GameStateType.STATE_TYPE_GAME_INFO:
	          		gameInfoState = (GameInfoState)entry.Value;
	          		Messenger<GameState, GameStateType>.Broadcast("OnStateChanged", this, GameStateType.STATE_TYPE_GAME_INFO);
	          		break;
	        	case GameStateType.STATE_TYPE_PREMIUM:
	          		premiumState = (PremiumState)entry.Value;
	          		Messenger<GameState, GameStateType>.Broadcast("OnStateChanged", this, GameStateType.STATE_TYPE_PREMIUM);
	          		break;
	        	case GameStateType.STATE_TYPE_USER_OTPIONS:
	          		userOptions = (UserOptions)entry.Value;
	          		Messenger<GameState, GameStateType>.Broadcast("OnStateChanged", this, GameStateType.STATE_TYPE_USER_OTPIONS);
	          		break;
	        	case GameStateType.STATE_TYPE_INVENTORY:
	          		inventory = (Inventory)entry.Value;
					// The premium currency balance is an inventory item whose id comes from the
					// mod option "premiumCurrencyItem"; ids of zero or less are ignored. Example:
					// option 7 and inventory {7: 120} set goldmarks to 120 and broadcast "120".
					if (modState != null && modState._options != null && modState._options.ContainsKey("premiumCurrencyItem")) {
			            int itemId = modState._options["premiumCurrencyItem"];
			            if (itemId > 0) {
			              int amount = inventory.GetAmountOfItem(itemId);
			              // GetAmountOfItem returns -1 for a missing item, which leaves the balance unchanged.
			              if (amount >= 0) {
							UserManager.Instance.goldmarks = amount;

							Messenger<string>.Broadcast("OnGoldDollarsChanged", amount.ToString()); 
			              }
			            }
			        }

	          		// Broadcast even when the balance is not touched.
	          		Messenger<GameState, GameStateType>.Broadcast("OnStateChanged", this, GameStateType.STATE_TYPE_INVENTORY);	
	          		break;
	        	case GameStateType.STATE_TYPE_SMS_OPTIONS:
	          		break;
	        	case GameStateType.STATE_TYPE_TUTORIAL_STATE:
	          		break;
				default:
					break;		
			}
		}
	}
	
	/// <summary>
	/// Rebuilds garrison links from scratch: every army is first unmarked, then each province whose
	/// _stationaryArmyId names a known army gets it as _garrison and marks it. Example: province 12
	/// with _stationaryArmyId 40, and army 40 present, links the two; an id not in _armies sets
	/// _garrison to null. Returns without changes if either state is missing.
	/// </summary>
	protected void RecalcGarrisonArmies() {
		if (armyState == null || mapState == null) return;
			
	    foreach (KeyValuePair<int, Army> entry in armyState._armies) {
	      entry.Value._isGarrison = false;
	    }

	    foreach (KeyValuePair<int, ProvinceState> entry in mapState._provinceStates) {
	      Army nestedArmy = null;
		  if (armyState._armies.ContainsKey(entry.Value._stationaryArmyId))
		  	nestedArmy = armyState._armies[entry.Value._stationaryArmyId];
	      if (nestedArmy != null) {
	        nestedArmy._isGarrison = true;
	        entry.Value._garrison = nestedArmy;
	      }
	      else
	        entry.Value._garrison = null;
	    }
	}

  	/// <summary>
  	/// Installs a new army state. If the previous state had armies, each new army whose _unitId is
  	/// not a key there and which is moving gets _shouldEmitBubble set. With no previous armies,
  	/// nothing is flagged.
  	/// </summary>
  	protected void ImportArmyState (ArmyState state){
    	if (armyState != null && armyState._armies.Count > 0 && state != null) {
			foreach(KeyValuePair<int, Army> newArmyEntry in state._armies) {
				Army newArmy = newArmyEntry.Value;
	        
        		if (!armyState._armies.ContainsKey(newArmy._unitId)) {
	          		Army oldArmy = state._armies[newArmyEntry.Key];
	          		if (oldArmy != null && oldArmy.isMoving()) {
	            		oldArmy._shouldEmitBubble = true;
	          		}
        		}
			}
    	}
    	armyState = state;
    	// Garrison links need a map state; without one they are rebuilt on the next ImportMap.
    	if (mapState != null)
      		RecalcGarrisonArmies();
  	}

  	/// <summary>
  	/// A reduced map carries only a new mapState: the existing map is kept and visibility is
  	/// computed against it, and with map still null only own provinces become visible. A full map
  	/// replaces both. Visibility is computed on the incoming mapState before it is stored.
  	/// </summary>
  	protected void ImportMap (MapAndMapState mapWrapper) {
 		if (mapWrapper.reducedMap) {
	      	mapWrapper.mapState.RecalcVisibilityForPlayer(gameMetaInfo.nationID, map);
	      	mapState = mapWrapper.mapState;
	    }
	    else {
		    mapWrapper.mapState.RecalcVisibilityForPlayer(gameMetaInfo.nationID, mapWrapper.map);
	      	map = mapWrapper.map;
	      	mapState = mapWrapper.mapState;
	    }
		// We've updated map and mapState, so we need to recalc armies and visibiliy
		if (armyState != null)
	      RecalcGarrisonArmies();

		// Every Province is repointed at its state in the new mapState, or at null where it has
		// none.
		if (mapState != null && map != null) {
			foreach(KeyValuePair<int, Province> entry in map._provinces) {
				entry.Value._provinceState = mapState.ProvinceStateWithId(entry.Value._uid);
			}	
		}
  	}

  /**
   * Getters
   */
  public PersistantState GetSubstateOfType(GameStateType stateTypeId){
	// COMPLETE_WRAPPER returns this object and STATE_TYPE_MAP returns mapState, not the Map; types
	// without a stored substate break out and return null.
	switch (stateTypeId) {
	case GameStateType.STATE_TYPE_COMPLETE_WRAPPER:
		return this;
	case GameStateType.STATE_TYPE_PLAYER:
		return playerState;
	case GameStateType.STATE_TYPE_NEWSPAPER:
		return newspaperState;
	case GameStateType.STATE_TYPE_MAP:
		return mapState;
	case GameStateType.STATE_TYPE_RESOURCE:
		// nothing to do...
		break;
	case GameStateType.STATE_TYPE_DIPLOMACY:
		return diplomacyState;
	case GameStateType.STATE_TYPE_ARMY:
		return armyState;
	case GameStateType.STATE_TYPE_SPY:
		return spyState;
	case GameStateType.STATE_TYPE_MAP_INFO:
		// nothing to do here
		break;
	case GameStateType.STATE_TYPE_ADMIN:
		break;
	case GameStateType.STATE_TYPE_STATISTIC:
		// nothing to do here
		break;
	case GameStateType.STATE_TYPE_MOD:
		return modState;
	case GameStateType.STATE_TYPE_GAME_INFO:
		return gameInfoState;
	case GameStateType.STATE_TYPE_PREMIUM:
		return premiumState;
	case GameStateType.STATE_TYPE_USER_OTPIONS:
		return userOptions;
	case GameStateType.STATE_TYPE_INVENTORY:
		return inventory;
	case GameStateType.STATE_TYPE_SMS_OPTIONS:
		break;
	case GameStateType.STATE_TYPE_TUTORIAL_STATE:
		break;
	default:
		return null;
	}
	return null;
  }

  /// <summary>
  /// A missing substate reads as hash 0.
  /// </summary>
  public long HashForStateId (GameStateType stateId) {
    PersistantState state = GetSubstateOfType(stateId);
    if (state == null) return 0;
    return state.serverHash;
  }
	
	/**
	 * Checks if there are unread messages
	 */
	public bool HasUnreadMessages()
	{
		// True at the first message that is unread, addressed to the local nation and not deleted;
		// false when there are no messages.
		if(diplomacyState._messages != null){
			foreach (Message message in diplomacyState._messages) 
			{
				if((!message._read) && (message._receiverId == gameMetaInfo.nationID) && !message._deleted) return true;
			}
		}
		return false;
	}
  	/// <summary>
  	/// null when the local nation has no entry in playerState._players.
  	/// </summary>
  	public PlayerProfile CurrentPlayer () {
   		if (playerState._players.ContainsKey(gameMetaInfo.nationID)) {
   		   return  playerState._players[gameMetaInfo.nationID];
		 }
    	return null;
  	}
}
