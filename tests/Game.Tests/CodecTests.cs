using System.IO;
using Xunit;

public class CodecTests
{
	static BinaryMelmeraReader Reader (params byte[] bytes)
	{
		return new BinaryMelmeraReader (new MemoryStream (bytes));
	}

	[Fact]
	public void ValuesRoundTripThroughWriterAndReader ()
	{
		BinaryMelmeraWriter writer = new BinaryMelmeraWriter ();
		writer.WriteDouble (0.9);
		writer.WriteFloat (0.9f);
		writer.WritePoint2D (new PointD (0.3, 2.0));
		writer.WritePoint (new PointI (2, -1));
		writer.WriteString ("Größe");
		BinaryMelmeraReader reader = new BinaryMelmeraReader (new MemoryStream (writer.GetBuffer ()));
		Assert.Equal (0.9, reader.ConsumeDouble ());
		Assert.Equal (0.9f, reader.ConsumeFloat ());
		PointD ptd = reader.ConsumePoint2D ();
		Assert.Equal ((0.3, 2.0), (ptd.X, ptd.Y));
		PointI pti = reader.ConsumePoint ();
		Assert.Equal ((2, -1), (pti.X, pti.Y));
		Assert.Equal ("Größe", reader.ConsumeString ());
		Assert.False (reader.HasMoreData ());
	}

	[Fact]
	public void LongStringsKeepTheirLengthAndTheValuesAfterThem ()
	{
		BinaryMelmeraWriter writer = new BinaryMelmeraWriter ();
		writer.WriteString (new string ('a', 40000));
		writer.WriteString (new string ('é', 40000));
		writer.WriteInt (7);
		BinaryMelmeraReader reader = new BinaryMelmeraReader (new MemoryStream (writer.GetBuffer ()));
		Assert.Equal (new string ('a', 40000), reader.ConsumeString ());
		// 80000 bytes are cut to the 65535 that the length holds, before a whole character.
		Assert.Equal (new string ('é', 32767), reader.ConsumeString ());
		Assert.Equal (7, reader.ConsumeInt ());
	}

	[Fact]
	public void ReaderErrorPaths ()
	{
		// Checked reads throw DecodingException on too few bytes; ConsumeByte is not checked.
		Assert.Throws<DecodingException> (() => Reader (0, 0, 1).ConsumeInt ());
		Assert.Throws<DecodingException> (() => Reader (1).ConsumeDouble ());
		Assert.Throws<DecodingException> (() => Reader ((byte)MelmeraMagicBytes.EXT_POINT, 0, 0, 0, 1).ConsumePoint ());
		Assert.Throws<EndOfStreamException> (() => Reader ().ConsumeByte ());
		// A null token reads as null.
		byte nul = (byte)MelmeraMagicBytes.EXT_NULL;
		Assert.Null (Reader (nul).ConsumeString ());
		Assert.Null (Reader (nul).ConsumePoint ());
		Assert.Null (Reader (nul).ConsumePoint2D ());
		Assert.Null (Reader (nul).ConsumePolygon ());
		// An abbreviation is two UTF-16 chars; an unknown one throws.
		byte abbrv = (byte)MelmeraMagicBytes.EXT_STRING_ABBRV;
		Assert.Equal ("ultshared.UltProvince", Reader (abbrv, 0, (byte)'p', 0, (byte)'r').ConsumeString ());
		Assert.Throws<DecodingException> (() => Reader (abbrv, 0, (byte)'z', 0, (byte)'z').ConsumeString ());
		// A negative polygon size throws.
		Assert.Throws<DecodingException> (() => Reader ((byte)MelmeraMagicBytes.EXT_POLYGON, 0xff, 0xff, 0xff, 0xfe).ConsumePolygon ());
	}
}
