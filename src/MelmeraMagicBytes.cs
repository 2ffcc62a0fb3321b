/// <summary>
/// Token byte that starts each value in a server reply. INT, NULL, STRING and OBJECT keep the values
/// that ResponseDecoder's comments give (TYPE 2, 3, 4 and the leading 8).
/// </summary>
public enum MelmeraMagicBytes : byte
{
	EXT_INT = 2,
	EXT_NULL = 3,
	EXT_STRING = 4,
	EXT_STRING_ABBRV = 5,
	EXT_STRING_ERROR = 6,
	EXT_OBJECT = 8,
	EXT_POINT = 9,
	EXT_POINT2D = 10,
	EXT_POLYGON = 11,
}
