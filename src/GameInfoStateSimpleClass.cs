/*
 * Decodes the game-info state from a BinaryMelmeraReader into a GameInfoState. ConsumeState reads
 * the fixed fields in the order they are listed, and partway through passes the same reader to
 * ConsumeGameFeaures, so the bytes must arrive in exactly that order. Each feature becomes a
 * GameFeature subclass, chosen by its type name string.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GameInfoStateDecoder: ISpecificStateDecoder {
	public GameInfoStateDecoder() {
	}
	
	/// <summary>
	/// Layout: an optional list type name, with a version int following only if the name is
	/// non-empty, then a feature count. Each feature then has its type name, an optional version
	/// int under the same rule, an enabled flag and, except for the anonymous feature, one int
	/// payload. A count of zero or less gives an empty dictionary.
	/// </summary>
	private Dictionary<string, GameFeature> ConsumeGameFeaures(BinaryMelmeraReader data) {
		string objName = data.ConsumeString();
		if (! string.IsNullOrEmpty(objName)) {
			int objVersion = data.ConsumeInt();    	
		}
		int numGameFeatures = data.ConsumeInt();
		
		Dictionary<string, GameFeature> gameFeatures = new Dictionary<string, GameFeature>();
		
		for(int i=0; i<numGameFeatures; i++) {
			string nextFeatureObject = data.ConsumeString();
			if (! string.IsNullOrEmpty(nextFeatureObject)) {
				int nextFeatureVersion = data.ConsumeInt();
			}
			bool isEnabled = data.ConsumeBool();
			
			GameFeature feature = null;
			// Each branch must read exactly its type's payload, since reading too much or too
			// little shifts every later field.
			if (string.Equals(nextFeatureObject, "ultshared.gamefeatures.UltGoldmarkLimitGameFeature")) {
				feature = new GoldmarkLimitFeature();
				((GoldmarkLimitFeature)feature)._limitLevel = data.ConsumeInt();
			} else if (string.Equals(nextFeatureObject, "ultshared.gamefeatures.UltStartLevelGameFeature")) {
				feature = new StartLevelFeature();
				((StartLevelFeature)feature)._startLevel = data.ConsumeInt();
			} else if (string.Equals(nextFeatureObject, "ultshared.gamefeatures.UltTestGameFeature")) {
				feature = new TestGameFeature();
				((TestGameFeature)feature)._testLevel = data.ConsumeInt();
			} else if (string.Equals(nextFeatureObject, "ultshared.gamefeatures.UltTournamentGameFeature")) {
				feature = new TournamentGameFeature();
				((TournamentGameFeature)feature)._tournamentId = data.ConsumeInt();
			} else if (string.Equals(nextFeatureObject, "ultshared.gamefeatures.UltAnonymousGameFeature")) {
				feature = new AnonymousFeature();
			} else if (string.Equals(nextFeatureObject, "ultshared.gamefeatures.UltMinActivityRule")) {
				feature = new InGameRulesFeature();
				((InGameRulesFeature)feature)._value = data.ConsumeInt();
			} else if (string.Equals(nextFeatureObject, "ultshared.gamefeatures.UltPeacePeriodRule")) {
				feature = new InGameRulesFeature();
				((InGameRulesFeature)feature)._value = data.ConsumeInt();
			} else if (string.Equals(nextFeatureObject, "ultshared.gamefeatures.UltPeacePeriodAiRule")) {
				feature = new InGameRulesFeature();
				((InGameRulesFeature)feature)._value = data.ConsumeInt();
			} else if (string.Equals(nextFeatureObject, "ultshared.gamefeatures.UltHonorPeriodRule")) {
				feature = new InGameRulesFeature();
				((InGameRulesFeature)feature)._value = data.ConsumeInt();
			} else {
				feature = new InGameRulesFeature();
				((InGameRulesFeature)feature)._value = data.ConsumeInt();
			}
			feature._name = nextFeatureObject;
			feature._enabled = isEnabled;
			// A repeated type name replaces the earlier feature.
			gameFeatures[nextFeatureObject] = feature;
		}
		return gameFeatures;
	}
	
	public PersistantState ConsumeState(BinaryMelmeraReader data, int protocolMajorVersion, int protocolMinorVersion) {
		// Object initializer assignments run in written order, so this list is the wire order; the
		// features sit between _ranked and _startOfGame.
		return new GameInfoState(){
			serverHash = data.ConsumeLong(),
			timestamp = data.ConsumeLong(),
			_dayOfGame = data.ConsumeInt(),
			_nextDayTime = data.ConsumeLong(),
			_goldRound = data.ConsumeBool(),
			_demoGame = data.ConsumeBool(),
			_endOfGame = data.ConsumeBool(),
			_password = data.ConsumeString(),
			_numOpenSlots = data.ConsumeInt(),
			_numVictoryPoints = data.ConsumeInt(),
			_teamSettings = data.ConsumeByte(),
			_countrySelection = data.ConsumeByte(),
			_numberOfTeams = data.ConsumeInt(),
			_numberOfPlayers = data.ConsumeInt(),
			_aiLevel = data.ConsumeByte(),
			_ranked = data.ConsumeByte(),
			_gameFeatures = ConsumeGameFeaures(data),
			_startOfGame = data.ConsumeLong()
		};
	}
}

/// <summary>
/// _name is the type name the feature was decoded under.
/// </summary>
public class GameFeature {
	public string _name;
	public bool _enabled;
}


public class GoldmarkLimitFeature: GameFeature {
	public int _limitLevel;
}

public class StartLevelFeature : GameFeature {
	public int _startLevel;
}

public class TestGameFeature : GameFeature {
	public int _testLevel;
}

public class TournamentGameFeature : GameFeature {
	public int _tournamentId;
}

public class AnonymousFeature : GameFeature {

}

public class InGameRulesFeature: GameFeature {
	public int _value;
}
