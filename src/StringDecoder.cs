/*
 * Rebuilds a string one character at a time, then interns the result.
 */
using System;

public class StringDecoder
{

	public static string DecodeString (string text)
	{
		int length = text.Length;
		char[] chars = new char[length];
		int index = 0;

		while (index < length)
		{

			char code = text[index];
			// The low byte is XORed with length minus index, and the high byte with index.
			byte low = (byte)(code ^ length - index);
			byte high = (byte)((code >> 8) ^ index);
			chars[index] = (char)((high << 8) | low);
			index++;

		}

		return String.Intern(new string(chars));

	}
}
