/// <summary>
/// Protocol versions as numbers; V5, value 5, is the only member.
/// </summary>
public enum ProtocolVersion {
	V5 = 5
}
