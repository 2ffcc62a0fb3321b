/*
 * Decodes big-endian values from a stream. Tagged values (strings, points, polygons) begin with a
 * magic byte that marks either null or the expected kind. Each reader method checks the bytes left
 * before reading and throws DecodingException when a value would run past the end. Strings may
 * also arrive as two-character abbreviations, expanded through a dictionary shared by all
 * instances.
 */
using System;
using System.IO;
using System.Net;
using System.Collections.Generic;
using System.Text;

public class BinaryMelmeraReader {
	
	/// <summary>
	/// Byte widths of each encoded primitive, used for the remaining-length checks.
	/// </summary>
	const int CODING_LENGTH_BYTE = 1;
	const int CODING_LENGTH_WORD = 2;
	const int CODING_LENGTH_INT = 4;
	const int CODING_LENGTH_LONG = 8;
	const int CODING_LENGTH_FLOAT = 4;
	const int CODING_LENGTH_DOUBLE = 8;
	
	protected BinaryReader reader;
	
	/// <summary>
	/// Static, so every reader shares one table, built on the first call to StringAbbrvDictionary.
	/// </summary>
	private static Dictionary<string, string> stringAbbrvs;
	
	public BinaryMelmeraReader (Stream stream) {
		reader = new BinaryReader(stream, new UTF8Encoding());
	}
	
	public bool HasMoreData() {
		return RemainingLength() > 0;
	}
	
	/// <summary>
	/// Uses the stream's Length and Position, so the stream must support seeking; a non-seekable
	/// stream throws NotSupportedException here.
	/// </summary>
	public long RemainingLength() {
		return reader.BaseStream.Length - reader.BaseStream.Position;
	}
	
	/**
	 * Dictionary for commonly used short strings
	 */ 
	public Dictionary<string, string> StringAbbrvDictionary() {
		if (stringAbbrvs == null) {
			stringAbbrvs = new Dictionary<string, string>();
			stringAbbrvs.Add("pp", "ultshared.UltPlayerProfile");
			stringAbbrvs.Add("pr", "ultshared.UltProvince");
			stringAbbrvs.Add("ar", "ultshared.UltArmy");
			stringAbbrvs.Add("ta", "ultshared.UltTank");
			stringAbbrvs.Add("gc", "ultshared.UltGotoCommand");
			stringAbbrvs.Add("ac", "ultshared.UltAttackCommand");
			stringAbbrvs.Add("cn", "ultshared.UltConnection");
			stringAbbrvs.Add("sp", "ultshared.UltSeapoint");
			stringAbbrvs.Add("mu", "ultshared.UltModableUpgrade");
			stringAbbrvs.Add("su", "ultshared.UltSpecialUnits");
		}
		return stringAbbrvs;
	}
	
	/**
	 * Return the full name for a string abbreviation
	 */ 
	public string ExpandedString(string abbrv){
		Dictionary<string, string> dict = StringAbbrvDictionary ();
		// An unknown key throws KeyNotFoundException, which ConsumeString turns into a
		// DecodingException.
		return dict[abbrv];
	}
	
	/// <summary>
	/// There is no length check here; at end of stream BinaryReader throws EndOfStreamException
	/// instead.
	/// </summary>
	public byte ConsumeByte() {
		return reader.ReadByte();
	}
	
	public char ConsumeChar16() {
		if (RemainingLength() < CODING_LENGTH_WORD) {
			throw new DecodingException("Unexpected end of packet while consuming int");
		}
		byte[] bytes = reader.ReadBytes(CODING_LENGTH_WORD);
		// Reversed so that BitConverter, which reads in host order, gets the big-endian wire value
		// on a little-endian host.
		Array.Reverse(bytes);
		return BitConverter.ToChar(bytes, 0);
	}
	
	public int ConsumeInt() {
		if (RemainingLength() < CODING_LENGTH_INT) {
			throw new DecodingException("Unexpected end of packet while consuming int");
		}
		// BinaryReader reads little-endian and NetworkToHostOrder swaps it back; the wire bytes 00
		// 00 01 00 give 256.
		return IPAddress.NetworkToHostOrder(reader.ReadInt32());
	}
	
	public long ConsumeLong() {
		if (RemainingLength() < CODING_LENGTH_LONG) {
			throw new DecodingException("Unexpected end of packet while consuming long");
		}
		return IPAddress.NetworkToHostOrder(reader.ReadInt64());
	}
	
	public int ConsumeWord() {
		if (RemainingLength() < CODING_LENGTH_WORD) {
			throw new DecodingException("Unexpected end of packet while consuming word");
		}
		// Unsigned, so lengths from 32768 to 65535 stay positive.
		return (ushort) IPAddress.NetworkToHostOrder(reader.ReadInt16());
	}
	
	public double ConsumeDouble() {
		if (RemainingLength() < CODING_LENGTH_DOUBLE) {
			throw new DecodingException("Unexpected end of packet while consuming double");
		}
		// The eight bytes are byte-swapped as a long, then reinterpreted bit for bit as an IEEE
		// double.
		long bits = IPAddress.NetworkToHostOrder(reader.ReadInt64());
		return BitConverter.Int64BitsToDouble(bits);
	}
	
	/// <summary>
	/// Three forms follow the tag byte: null; an abbreviation of two UTF-16 characters (four
	/// bytes); or a 2-byte unsigned byte count followed by UTF-8 bytes. For example, tag, 00 03,
	/// then "abc" yields "abc".
	/// </summary>
	public string ConsumeString() {
		if (RemainingLength() < 1) {
			throw new DecodingException("Unexpected end of packet while trying to consume a string.");
		}
		MelmeraMagicBytes token = (MelmeraMagicBytes) ConsumeByte();
		if (token == MelmeraMagicBytes.EXT_NULL) {
			return null;
		}
		else if (token == MelmeraMagicBytes.EXT_STRING_ABBRV) {
			char[] searchtoken = new char[2];
			for (int i = 0; i < 2; i++) {
				searchtoken[i] = ConsumeChar16();
			}
			string searchstring = new string (searchtoken);
			try {
				return ExpandedString(searchstring);
			}
			catch (KeyNotFoundException) {
				throw new DecodingException("Unkown string abbreviation: " + searchstring);
			}
		}
		else if (token != MelmeraMagicBytes.EXT_STRING) {
			throw new DecodingException("Unexpected token while consuming string.");
		}
		// The length counts UTF-8 bytes, not characters, and is compared with the bytes left
		// before reading.
		int length = ConsumeWord();
		if (RemainingLength() < length) {
			throw new DecodingException("Unexpected end of packet while trying to consume a string.");
		}
		return ConsumineUTFString(length);
	}
	
	/// <summary>
	/// This does not check length itself; ReadBytes returns fewer bytes near the end of the stream,
	/// so callers check first.
	/// </summary>
	public string ConsumineUTFString(int count)
	{
		byte[] data = reader.ReadBytes(count);
		return System.Text.Encoding.UTF8.GetString(data);
	}
	
	public float ConsumeFloat() {
		if (RemainingLength() < CODING_LENGTH_FLOAT) {
			throw new DecodingException("Unexpected end of packet while trying to consume a float.");
		}
		byte[] bytes = reader.ReadBytes(CODING_LENGTH_FLOAT);
		Array.Reverse(bytes);
		return BitConverter.ToSingle(bytes, 0);
	}
	
	public bool ConsumeBool() {
		if (RemainingLength() < 1) {
			throw new DecodingException("Unexpected end of packet while trying to consume a boolean.");
		}
		// Any nonzero byte reads as true.
		return reader.ReadBoolean();
	}
	
	public void ConsumeNull() {
		if (RemainingLength() < 1) {
			throw new DecodingException("Unexpected end of packet while trying to consume NULL.");
		}
		MelmeraMagicBytes magic = (MelmeraMagicBytes) ConsumeByte();
		if (magic != MelmeraMagicBytes.EXT_NULL) {
			throw new DecodingException("Unexpected token while consuming NULL.");
		}
	}
	
	public PointD ConsumePoint2D() {
		if (RemainingLength() < 1) {
			throw new DecodingException("Unexpected end of packet while trying to consume point.");
		}
		MelmeraMagicBytes magic = (MelmeraMagicBytes) ConsumeByte();
		if (magic == MelmeraMagicBytes.EXT_NULL) {
			return null;
		}
		else if (magic != MelmeraMagicBytes.EXT_POINT2D) {
			throw new DecodingException("Unexpected token while consuming point 2d.");
		}
		PointD p = new PointD();
		// One check covers both doubles, 16 bytes.
		if (RemainingLength() < 2*CODING_LENGTH_DOUBLE) {
			throw new DecodingException("Unexpected end of packet while trying to consume point 2d.");
		}
		p.X = ConsumeDouble();
		p.Y = ConsumeDouble();
		return p;
	}
	
	public PointI ConsumePoint() {
		if (RemainingLength() < 1) {
			throw new DecodingException("Unexpected end of packet while trying to consume point.");
		}
		MelmeraMagicBytes magic = (MelmeraMagicBytes) ConsumeByte();
		if (magic == MelmeraMagicBytes.EXT_NULL) {
			return null;
		}
		else if (magic != MelmeraMagicBytes.EXT_POINT) {
			throw new DecodingException("Unexpected token while consuming point.");
		}
		PointI p = new PointI();
		if (RemainingLength() < 2*CODING_LENGTH_INT) {
			throw new DecodingException("Unexpected end of packet while trying to consume point.");
		}
		p.X = ConsumeInt();
		p.Y = ConsumeInt();
		return p;
	}
	
	public Polygon ConsumePolygon() {
		if (RemainingLength() < 1) {
			throw new DecodingException("Unexpected end of packet while trying to consume polygon.");
		}
		MelmeraMagicBytes magic = (MelmeraMagicBytes) ConsumeByte();
		if (magic == MelmeraMagicBytes.EXT_NULL) {
			return null;
		}
		else if (magic != MelmeraMagicBytes.EXT_POLYGON) {
			throw new DecodingException("Unexpected token while consuming polygon.");
		}
		
		// A negative count is rejected before it can reach the allocation.
		int numPoints = ConsumeInt();
		if (numPoints < 0) {
			throw new DecodingException("Invalid number of points while consuming polygon.");
		}
		// Multiplied as a long so large counts cannot overflow: 300,000,000 points need
		// 2,400,000,000 bytes, past int.MaxValue.
		if (RemainingLength() < (long) numPoints * 2 * CODING_LENGTH_INT) {
			throw new DecodingException("Unexpected end of packet while trying to consume polygon.");
		}
		Polygon p = Polygon.PolygonWithSize(numPoints);
		
		// Coordinates are interleaved, so point i fills Coords[2i] for x and Coords[2i+1] for y.
		for (int i = 0; i < p.NumPoints; ++i) {
			p.Coords[i*2] = ConsumeInt();
			p.Coords[i*2+1] = ConsumeInt();
		}
		return p;
	}
}
