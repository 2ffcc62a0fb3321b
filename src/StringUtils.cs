using System;
using System.Security.Cryptography;
using System.Text;

public class StringUtils {
	
	/// <summary>
	/// Lower-case hex of the SHA-1 of the string's UTF-8 bytes.
	/// </summary>
	public static string GetSHA1Hash(string input) {
		return Convert.ToHexStringLower(SHA1.HashData(Encoding.UTF8.GetBytes(input)));
	}
}
