/*
 * Turns one received payload into a GameServerResponse by reading a leading class name and
 * branching on it. A switch-server exception carries the new server string. An RPC response yields
 * an integer, message or error text, picked by the next type byte. A known persistent-state class
 * hands back the reader itself for later decoding. Anything else, or any exception, marks the
 * response invalid instead of throwing.
 */
using UnityEngine;
using System;
using System.IO;

// packet = (4 byte payload length, payload (EXT_OBJECT, content))
// payload = (8,146,121,[exception string], 4, [an int - indicating the error id])
// payload = (8,146,118,"ultshared.rpc.UltRpcResponse", TYPE[2,4,3], content of response (NULL in case of TYPE 3))
public class GameServerResponse {
	public bool Valid;
	public ResponseType responseType;
	public object payload;
	
	/// <summary>
	/// Starts as a valid ERROR, so IsOk reports failure until a branch sets another type.
	/// </summary>
	public GameServerResponse(){
		this.Valid = true;
		this.responseType = ResponseType.ERROR;
		this.payload = null;
	}
	
	public GameServerResponse(ResponseType responseType, object payload, bool valid){
		Valid = valid;
		this.responseType = responseType;
		this.payload = payload;
	}
	/// <summary>
	/// An INTEGER payload below zero also counts as failure: -1 gives false, 0 gives true.
	/// </summary>
	public bool IsOk(){
		return this.Valid && responseType != ResponseType.ERROR && responseType != ResponseType.SWITCH_SERVER
								&& !(responseType == ResponseType.INTEGER && ((int) payload) < 0);
	}
}

public class ResponseDecoder
{
	public ResponseDecoder ()
	{

	}
	/*
	 * This Tries to decode the incoming data into a GameServerResponse.
	 */
	public GameServerResponse decodeResponse(byte[] data)
	{
		BinaryMelmeraReader inStream = new BinaryMelmeraReader(new MemoryStream(data));
		GameServerResponse response = new GameServerResponse();
		
		// Rejects an empty buffer before data[0] is read.
		if(data.Length < 1) {
			response.Valid = false;
			return response;
		}
		try{
			// Only peeks at the tag; the reader has not advanced, so ConsumeString starts at this
			// same byte.
			MelmeraMagicBytes magic = (MelmeraMagicBytes) data[0];
			
			if (magic == MelmeraMagicBytes.EXT_STRING || magic == MelmeraMagicBytes.EXT_STRING_ABBRV)
			{
				string className = inStream.ConsumeString();
				int unknownClassId = inStream.ConsumeInt();
				
				if (String.Compare("ultshared.rpc.UltSwitchServerException",className) == 0)
				{
					String server = inStream.ConsumeString();
					response.responseType = ResponseType.SWITCH_SERVER;
					response.payload = server;
					return response;
				}
				else if (String.Compare("ultshared.rpc.UltRpcResponse",className) == 0)
				{
					MelmeraMagicBytes type = (MelmeraMagicBytes) inStream.ConsumeByte();
					
					switch(type){
					case MelmeraMagicBytes.EXT_INT:  {
						int intVal = inStream.ConsumeInt();
						response.responseType = ResponseType.INTEGER;
						response.payload = intVal;
						return response;
					}
						
					case MelmeraMagicBytes.EXT_STRING: {
						String stringVal = inStream.ConsumeString();
						response.responseType = ResponseType.MESSAGE;
						response.payload = stringVal;
						return response;
					}
						
					case MelmeraMagicBytes.EXT_STRING_ERROR: {
						String errorMessage = inStream.ConsumeString();
						response.responseType = ResponseType.ERROR;
						// Strips everything up to the first ": ", so "ult.X: bad id" becomes "bad
						// id"; without that separator the text is kept.
						if(errorMessage.Length > 3 && errorMessage.StartsWith("ult")){
							int errorMessageStart = errorMessage.IndexOf(": ");
							if(errorMessageStart > 0){
								errorMessage = errorMessage.Substring(errorMessageStart+2);
							}
						}
						response.payload = errorMessage;
						return response;
					}
					case MelmeraMagicBytes.EXT_OBJECT:
					default:
						throw new DecodingException();
					}
				}
				else if(PersistantState.GetAllStateTypes().ContainsKey(className))
				{
					// The payload is the reader itself, positioned just after the class id, so the
					// caller continues decoding the state from there.
					if(String.Compare("ultshared.UltProvince", className) == 0){
						response.responseType = ResponseType.PROVINCE;
						response.payload = inStream;
						return response;
					}else{
						response.responseType = ResponseType.PERSISTANT_STATES;
						response.payload = inStream;
						return response;
					}
				}
				throw new DecodingException();
			}else{
				throw new DecodingException();
			}
		}catch (DecodingException e) {
			response.Valid = false;
		}catch (Exception e)
		{
			response.Valid = false;
		}
		return response;
	}
}
