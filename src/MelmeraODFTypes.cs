/// <summary>
/// Token byte that BinaryMelmeraWriter puts before a value; the same byte as the reader's token for
/// that kind.
/// </summary>
public enum MelmeraODFTypes : byte
{
	NULL = MelmeraMagicBytes.EXT_NULL,
	STRING = MelmeraMagicBytes.EXT_STRING,
	POINT = MelmeraMagicBytes.EXT_POINT,
	POINT_2D = MelmeraMagicBytes.EXT_POINT2D,
}
