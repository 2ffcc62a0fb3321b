using System;
using System.Collections.Generic;
/**
 * The class GameStateDecoder is responsible for decoding the different GameState classes that extend GameState inside melmera data
 */
public class GameStateDecoder
{	
	/// <summary>
	/// Static, so every instance shares one table; the constructor fills it only while it is null
	/// or empty.
	/// </summary>
	private static Dictionary<GameStateType, ISpecificStateDecoder> decoders;

	public GameStateDecoder ()
	{
		// Registering again would make Dictionary.Add throw on a duplicate key, so later instances
		// reuse the filled table.
		if(decoders == null || decoders.Count == 0){
			AddDecoder(new CompleteServerStateWrapperDecoder(), GameStateType.STATE_TYPE_COMPLETE_WRAPPER);
			AddDecoder(new InventoryDecoder(), GameStateType.STATE_TYPE_INVENTORY);
			AddDecoder(new MapInfoStateDecoder(), GameStateType.STATE_TYPE_MAP_INFO);
			AddDecoder(new ModStateDecoder(), GameStateType.STATE_TYPE_MOD);
			AddDecoder(new PremiumStateDecoder(), GameStateType.STATE_TYPE_PREMIUM);
			AddDecoder(new StatisticStateDecoder(), GameStateType.STATE_TYPE_STATISTIC);
			AddDecoder(new TutorialStateDecoder(), GameStateType.STATE_TYPE_TUTORIAL_STATE);
			AddDecoder(new UserOptionsDecoder(), GameStateType.STATE_TYPE_USER_OTPIONS);
			AddDecoder(new PlayerStateDecoder(), GameStateType.STATE_TYPE_PLAYER);
			AddDecoder(new NewspaperStateDecoder(), GameStateType.STATE_TYPE_NEWSPAPER);
			AddDecoder(new MapStateDecoder(), GameStateType.STATE_TYPE_MAP);
			AddDecoder(new ResourceStateDecoder(), GameStateType.STATE_TYPE_RESOURCE);
			AddDecoder(new DiplomacyStateDecoder(), GameStateType.STATE_TYPE_DIPLOMACY);
			AddDecoder(new ArmyStateDecoder(), GameStateType.STATE_TYPE_ARMY);
			AddDecoder(new SpyStateDecoder(), GameStateType.STATE_TYPE_SPY);
			AddDecoder(new GameInfoStateDecoder(), GameStateType.STATE_TYPE_GAME_INFO);
			AddDecoder(new SMSOptionsDecoder(), GameStateType.STATE_TYPE_SMS_OPTIONS);
		}
	}
	public void AddDecoder(ISpecificStateDecoder decoder, GameStateType gameStateType){
		if(decoders == null){
			decoders = new Dictionary<GameStateType, ISpecificStateDecoder>();
		}
		// Throws ArgumentException if this state type already has a decoder.
		decoders.Add(gameStateType, decoder);
	}

	public ISpecificStateDecoder decoderForGameState(GameStateType gameStateType){
		if(decoders == null){
			throw new KeyNotFoundException("no decoders registered.");
		}
		// An unregistered type throws KeyNotFoundException, which DecodeGameStates turns into a
		// DecodingException.
		return decoders[gameStateType];
	}
	
	/*
	 * Reads a melmera array that starts AFTER ("EXT_STRING", "ltshared.persistence.GameState") 
	 */
	public Dictionary<GameStateType, PersistantState> DecodeGameStates(BinaryMelmeraReader data,
		                                                                  int majorVersion, 
		                                                                  int minorVersion)
	{
		Dictionary<GameStateType, PersistantState> states = new Dictionary<GameStateType, PersistantState>();
		
		int index=0;
		
		try{
			// do-while, so at least one state is read even when the reader is already empty.
			do{
				GameStateType gameStateType;
				
				// only the first state features EXT_CLASS_DEFINITION, EXT_STRING, EXT_INT followed by an int indicating the game state type.
				// for all following classes, there will only be an int indicating the game state type.
				if (index == 0){
					// The first state's type int follows directly. Every later state is preceded
					// by its class name and a length int.
					gameStateType = (GameStateType) data.ConsumeInt();
				}else{
					string gameStateClass = data.ConsumeString();
					int gameStateClassLength = data.ConsumeInt();
					gameStateType = (GameStateType) data.ConsumeInt();
					try{
						// An unknown name throws KeyNotFoundException and the state is skipped.
						// The skip reads length minus 4 bytes, since the 4-byte type int was
						// already consumed; a length of 20 skips 16 more bytes.
						GameStateType checkGameStateType =
							PersistantState.GameStateTypeForName(gameStateClass);
						if(gameStateType!=checkGameStateType){
							throw new DecodingException("Integer " + gameStateType + " " +
							 "indicating type of state does not match the state's name " +
							 gameStateClass + ". Expected: " + checkGameStateType + ".");
						}
					}catch(KeyNotFoundException e){
						// remove rest of state object and skip storing it in our list.
						for(int i=0;i < gameStateClassLength-4; i++){
							data.ConsumeByte();
						}
						index++; // iterate index for the while loop.
						// continue still checks HasMoreData, so a skipped last state ends the
						// loop.
						continue;
					}catch(DecodingException){
						// A type mismatch must reach the outer handler. Any other error from the
						// check is ignored, and the read type is used.
						throw;
					}catch{
						// do nothing if an error happens 
					}
				}
				try{
					ISpecificStateDecoder decoder = this.decoderForGameState(gameStateType);
					PersistantState state = decoder.ConsumeState(data, majorVersion, minorVersion);
				
					// A duplicate state type makes Add throw, and the outer handler then empties
					// the result.
					states.Add(gameStateType, state);
					index++; // iterate index for the while loop.
				}catch(KeyNotFoundException e){
					throw new DecodingException("Unexpected game state of type: "+gameStateType);
				}
			}while(data.HasMoreData());
		}catch (DecodingException e){
		    // Any failure discards every state decoded so far, so callers get an empty dictionary
		    // and never a partial one.
		    states.Clear ();
		}catch (Exception e) {
			states.Clear ();
		}
		return states;
	}
}
