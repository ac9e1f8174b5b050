/*
 * Assembles strings from StringDecoder.DecodeString results and returns the text after the last
 * occurrence of a decoded separator.
 */
using System;

namespace ImageProcessing
{
	internal class TextUtil
	{
		public string BuildLongString()
		{
			string text = StringDecoder.DecodeString("");
			// This overwrites the value from the line above, so the result joins eleven decoded
			// pieces: this one and the ten appends.
			text = StringDecoder.DecodeString("");
			text += StringDecoder.DecodeString("");
			text += StringDecoder.DecodeString("");
			text += StringDecoder.DecodeString("");
			text += StringDecoder.DecodeString("");
			text += StringDecoder.DecodeString("");
			text += StringDecoder.DecodeString("");
			text += StringDecoder.DecodeString("");
			text += StringDecoder.DecodeString("");
			text += StringDecoder.DecodeString("");
			text += StringDecoder.DecodeString("");
			return text;
		}

		public string BuildShortString()
		{
			string text = StringDecoder.DecodeString("");
			text = StringDecoder.DecodeString("");
			text += StringDecoder.DecodeString("");
			text += StringDecoder.DecodeString("");
			text += StringDecoder.DecodeString("");
			return text;
		}

		public string GetTextAfterLastSeparator(string text)
		{
			string result = StringDecoder.DecodeString("");
			int separatorIndex;
			try
			{
				separatorIndex = text.LastIndexOf(StringDecoder.DecodeString(""));
				// If the separator is absent, LastIndexOf gives -1 and the whole text comes back.
				// Otherwise the start skips exactly one character past the beginning of the match.
				result = text.Substring(separatorIndex + 1, text.Length - separatorIndex - 1);
			}
			catch (Exception ex)
			{
				throw ex;
			}
			return result;
		}
	}
}
