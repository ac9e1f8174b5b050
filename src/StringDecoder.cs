using System;

public class StringDecoder
{

	public static string DecodeString (string strPtr)
	{
		int num = strPtr.Length;
		char[] chrArray = new char[num];
		int num1 = 0;

		while (num1 < num)
		{

			char chr = strPtr[num1];
			byte num2 = (byte)(chr ^ num - num1);
			byte num3 = (byte)((chr >> 8) ^ num1);
			chrArray[num1] = (char)((num3 << 8) | num2);
			num1++;

		}

		return String.Intern(new string(chrArray));

	}
}
