/*
 * Serializes client actions into length-prefixed binary packets. The constructor registers one
 * encoder per action type, keyed by full type name. Encoding looks up the encoder by the action's
 * runtime type. It builds the body (an authentication block followed by the encoder's content) in
 * a separate writer. It then writes a header carrying the body length, followed by the body bytes.
 */
using System;
using System.Collections.Generic;

public class ActionEncoding {
	
	/// <summary>
	/// Keyed by Type.ToString(), the namespace-qualified type name, so a lookup only matches the
	/// exact runtime type and never a base type.
	/// </summary>
	protected Dictionary<string, ISpecificActionEncoder> encoders;
	
	public ActionEncoding () {
		AddEncoder(new DummyActionEncoder(), typeof(DummyAction).ToString());
		AddEncoder(new LeaveGameActionEncoder(), typeof(LeaveGameAction).ToString());
		AddEncoder(new LoginActionEncoder(), typeof(LoginAction).ToString());
		AddEncoder(new UpdateGameStateActionEncoder(), typeof(UpdateGameStateAction).ToString());
		AddEncoder(new ActivateGameActionEncoder(), typeof(ActivateGameAction).ToString());
		AddEncoder(new ArmyActionEncoder(), typeof(ArmyAction).ToString());
		AddEncoder(new ProvinceActionEncoder(), typeof(ProvinceAction).ToString());
		AddEncoder(new PremiumActionEncoder(), typeof(PremiumAction).ToString());
		AddEncoder(new MessageActionEncoder(), typeof(MessageAction).ToString());
		AddEncoder(new DeleteMessageActionEncoder(), typeof(DeleteMessageAction).ToString());
		AddEncoder(new ReadMessageActionEncoder(), typeof(ReadMessageAction).ToString());
	}
	
	/// <summary>
	/// Creates the dictionary on first use; registering the same class name again replaces the
	/// earlier encoder.
	/// </summary>
	public void AddEncoder(ISpecificActionEncoder encoder, string className) {
		if (encoders == null) {
			encoders = new Dictionary<string, ISpecificActionEncoder>();
		}
		encoders[className] = encoder;
	}
	
	public ISpecificActionEncoder EncoderForAction(Action action) {
		return EncoderForActionTypeName(action.GetType().ToString());
	}
	
	/// <summary>
	/// Throws KeyNotFoundException both when nothing is registered and when the type name is
	/// unknown; the dictionary indexer never returns null for a missing key.
	/// </summary>
	public ISpecificActionEncoder EncoderForActionTypeName(string actionTypeName) {
		if (encoders == null) {
			throw new KeyNotFoundException("no encoders registered.");
		}
		return encoders[actionTypeName];
	}
	
	/// <summary>
	/// Returns the writer's buffer after flushing.
	/// </summary>
	public byte[] EncodeAction(Action action, UserCredentials credentials, int gameId, 
	                           int playerId, int protocolMajorVersion, int protocolMinorVersion) {
		BinaryMelmeraWriter writer = new BinaryMelmeraWriter();
		EncodeActionToBinaryWriter(writer, action, credentials, gameId, playerId, protocolMajorVersion, protocolMinorVersion);
		writer.Flush();
		return writer.GetBuffer();
	}
	
	public void EncodeActionToBinaryWriter(BinaryMelmeraWriter writer, Action action, 
	                                       UserCredentials credentials, int gameId, int playerId, 
	                                       int protocolMajorVersion, int protocolMinorVersion) {
		ISpecificActionEncoder specificActionEncoder = EncoderForAction(action);
		if (specificActionEncoder == null) return;
		
		// The body goes to its own writer so its byte length is known before the header, which
		// must precede it and carries that length.
		BinaryMelmeraWriter bodyWriter = new BinaryMelmeraWriter();
		WriteExtendedAuthData(bodyWriter, credentials, gameId, playerId, protocolMajorVersion, protocolMinorVersion);
		specificActionEncoder.WriteContentForAction(bodyWriter, action, protocolMajorVersion, protocolMinorVersion);
		bodyWriter.Flush();
		long bodyLength = bodyWriter.Length();
		byte[] body = bodyWriter.GetBuffer();
		WriteHeader(writer, specificActionEncoder.MessageType(), specificActionEncoder.ActionName(), bodyLength);
		writer.WriteBytes(body);
	}
	
	/// <summary>
	/// Both branches write the same fields in the same order (timestamp, auth string, int, site
	/// user id), so the packet layout is identical with or without credentials.
	/// </summary>
	protected void WriteExtendedAuthData(BinaryMelmeraWriter writer, UserCredentials credentials, 
	                                     int gameId, int playerId, int protocolMajorVersion, int protocolMinorVersion) {
		writer.WriteNull();
		writer.WriteInt(gameId);
		writer.WriteInt(playerId);
		if (credentials != null) {
			string authValue = CalcUserAuthForUser(credentials, gameId);
			writer.WriteLong(credentials.AuthTStampAsLong());
			writer.WriteString(authValue);
			writer.WriteInt(0);
			writer.WriteInt(credentials.SiteUserIdAsInt());
		}
		else {
			writer.WriteLong(0); //authtstamp
			writer.WriteString(string.Empty); //auth
			writer.WriteInt(0);
			writer.WriteInt(0); //siteuserid
		}
		writer.WriteInt(0);
	}
	
	/// <summary>
	/// The body length is written as a 32-bit int, so the long from the body writer is narrowed.
	/// </summary>
	protected void WriteHeader(BinaryMelmeraWriter writer, ActionType messageType, string actionName, long length) {
		writer.WriteString("ultshared.rpc.UltRpc");
		writer.WriteInt(170);
		writer.WriteByte((byte) messageType);
		writer.WriteByte(1);
		writer.WriteByte(115);
		writer.WriteString(actionName);
		writer.WriteInt((int) length);
	}

	protected string CalcUserAuthForUser(UserCredentials user, int gameId) {
		string authKey =  "YOUR_AUTH_KEY";
		// With siteUserId 5, gameId 7 and authTstamp 100, the hashed text is "5.142.7.sup.100"
		// with the key appended.
		string hashBase = string.Empty + user.siteUserId + ".142." + gameId + ".sup." + user.authTstamp + authKey;
		return StringUtils.GetSHA1Hash(hashBase);
	}
}
