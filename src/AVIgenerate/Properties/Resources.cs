using System.Drawing;
using System.Drawing.Imaging;

namespace AVIgenerate.Properties
{
	/// <summary>
	///	The program's messages, file names, keywords and images.
	/// </summary>
	internal class Resources
	{
		// blank placeholder images: the closing screen and the picture beside a transition at either end
		internal static Bitmap jq { get { return new Bitmap(320, 240, PixelFormat.Format24bppRgb); } }
		internal static Bitmap jn { get { return new Bitmap(320, 240, PixelFormat.Format24bppRgb); } }

		// result files and the temporary codec test file
		internal static string blReturnValuesTxt { get { return "result.txt"; } }
		internal static string dr { get { return "codecs.txt"; } }
		internal static string dt { get { return "check.txt"; } }
		internal static string _Temp_avi { get { return "codectest"; } }

		// transition keywords
		internal static string _LinePoint_emp_ { get { return "BNW"; } }
		internal static string _CaptionY3_ht_emp_ { get { return "BNWC"; } }
		internal static string _If_emp_ { get { return "CAYENNE_TIEUP"; } }
		internal static string _CaptionY2_emp_ { get { return "CAYENNE_TIEDOWN"; } }
		internal static string _Pixelate_emp_ { get { return "POLICE"; } }
		internal static string _SpriteWrite_emp_ { get { return "RICECREAM"; } }
		internal static string _SpriteState_emp_ { get { return "TIEDOWN"; } }
		internal static string _EndSub_emp_ { get { return "TIEUP"; } }

		// messages
		internal static string x { get { return "Could not read the list: "; } }
		internal static string bn { get { return "The list is empty or not readable."; } }
		internal static string total { get { return " entries"; } }
		internal static string blCreatingProcessFailed { get { return "Creating the video failed."; } }
		internal static string adFourCCAccepted { get { return "Codec accepted: "; } }
		internal static string adUnableToSet { get { return "Codec not usable: "; } }
		internal static string aviFileNmC { get { return "Video saved: "; } }
		internal static string __1__0_0____Extension__avi__Down_ { get { return " (one file per entry)"; } }
		internal static string avmAccessViolation { get { return "Access violation while writing the video."; } }
		internal static string avmUnkownTypeError { get { return "Error while writing the video: "; } }
		internal static string avmNoCodecAvail { get { return "Video not saved: no usable codec."; } }
		internal static string eaNoCodecsAvail { get { return "No usable codec."; } }
		internal static string Test_emp_ { get { return "Could not delete the test file: "; } }

		// lines of the codec report
		internal static string dx { get { return "codec 2\r\n"; } }
		internal static string dy { get { return "codec 3\r\n"; } }
		internal static string dz { get { return "codec 4\r\n"; } }
		internal static string ea { get { return "codec 5\r\n"; } }
		internal static string eb { get { return "codec 6\r\n"; } }
		internal static string ec { get { return "codec 7\r\n"; } }
		internal static string ed { get { return "codec 8\r\n"; } }
		internal static string ee { get { return "codec 9\r\n"; } }
		internal static string ef { get { return "codec 10\r\n"; } }
		internal static string eg { get { return "codec 11\r\n"; } }
		internal static string eh { get { return "codec 12\r\n"; } }
		internal static string ei { get { return "codec 13\r\n"; } }
		internal static string ej { get { return "codec 14\r\n"; } }
		internal static string ek { get { return "codec 15\r\n"; } }
		internal static string el { get { return "codec 16\r\n"; } }
		internal static string em { get { return "codec 17\r\n"; } }
		internal static string en { get { return "codec 18\r\n"; } }
		internal static string eo { get { return "codec 19\r\n"; } }
		internal static string ep { get { return "codec 20\r\n"; } }
		internal static string eq { get { return "codec 21\r\n"; } }
		internal static string er { get { return "codec 22\r\n"; } }
	}
}
