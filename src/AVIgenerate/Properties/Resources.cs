/*
 * Supplies the program's fixed strings and placeholder images as static read-only properties: file
 * names, transition keywords, console messages and codec-report lines. Every getter builds its
 * value on each call, so callers share no state.
 */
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
		internal static Bitmap ClosingImage { get { return new Bitmap(320, 240, PixelFormat.Format24bppRgb); } }
		/// <summary>
		/// Each access returns a new 320x240 24-bit bitmap, so a caller may draw on, flip or
		/// dispose its copy without touching anyone else's.
		/// </summary>
		internal static Bitmap TransitionEdgeImage { get { return new Bitmap(320, 240, PixelFormat.Format24bppRgb); } }

		// result files and the temporary codec test file
		internal static string blReturnValuesTxt { get { return "result.txt"; } }
		internal static string CodecReportFile { get { return "codecs.txt"; } }
		internal static string CodecCheckFile { get { return "check.txt"; } }
		/// <summary>
		/// Prefix of the codec test file name. The handler number and a fixed ending are appended
		/// after it, so handler 1234 gives a name starting codectest1234.
		/// </summary>
		internal static string _Temp_avi { get { return "codectest"; } }

		// transition keywords
		internal static string VerticalUpKeyword { get { return "BNW"; } }
		/// <summary>
		/// Keywords are matched by exact equality against list entries that were upper-cased first,
		/// so they must stay upper-case. BNW and BNWC, or TIEUP and CAYENNE_TIEUP, never clash
		/// because no prefix matching is done.
		/// </summary>
		internal static string VerticalDownKeyword { get { return "BNWC"; } }
		internal static string HorizontalLeftKeyword { get { return "CAYENNE_TIEUP"; } }
		internal static string HorizontalRightKeyword { get { return "CAYENNE_TIEDOWN"; } }
		internal static string SlideDownKeyword { get { return "POLICE"; } }
		internal static string SlideUpKeyword { get { return "RICECREAM"; } }
		internal static string SlideRightKeyword { get { return "TIEDOWN"; } }
		internal static string SlideLeftKeyword { get { return "TIEUP"; } }

		// messages
		internal static string ListNotRead { get { return "Could not read the list: "; } }
		/// <summary>
		/// Message texts are joined directly to other values, so their leading and trailing spaces
		/// are part of the output. ListNotRead is followed by the list file name, total follows the
		/// entry count, and the codec messages are followed by the codec name.
		/// </summary>
		internal static string ListEmptyOrUnreadable { get { return "The list is empty or not readable."; } }
		internal static string total { get { return " entries"; } }
		internal static string blCreatingProcessFailed { get { return "Creating the video failed."; } }
		internal static string adFourCCAccepted { get { return "Codec accepted: "; } }
		internal static string adUnableToSet { get { return "Codec not usable: "; } }
		/// <summary>
		/// Followed by the output path. In split mode SplitFilesNote is added after that path.
		/// </summary>
		internal static string aviFileNmC { get { return "Video saved: "; } }
		internal static string SplitFilesNote { get { return " (one file per entry)"; } }
		internal static string avmAccessViolation { get { return "Access violation while writing the video."; } }
		internal static string avmUnkownTypeError { get { return "Error while writing the video: "; } }
		/// <summary>
		/// Printed just before an exception carrying eaNoCodecsAvail is thrown, when the encoder is
		/// not ready after writing.
		/// </summary>
		internal static string avmNoCodecAvail { get { return "Video not saved: no usable codec."; } }
		internal static string eaNoCodecsAvail { get { return "No usable codec."; } }
		internal static string TestFileNotDeleted { get { return "Could not delete the test file: "; } }

		// lines of the codec report
		internal static string CodecReportLine02 { get { return "codec 2\r\n"; } }
		/// <summary>
		/// Each report line ends with a carriage return and line feed, so the lines can be
		/// concatenated straight into a report without adding separators.
		/// </summary>
		internal static string CodecReportLine03 { get { return "codec 3\r\n"; } }
		internal static string CodecReportLine04 { get { return "codec 4\r\n"; } }
		internal static string CodecReportLine05 { get { return "codec 5\r\n"; } }
		internal static string CodecReportLine06 { get { return "codec 6\r\n"; } }
		internal static string CodecReportLine07 { get { return "codec 7\r\n"; } }
		internal static string CodecReportLine08 { get { return "codec 8\r\n"; } }
		internal static string CodecReportLine09 { get { return "codec 9\r\n"; } }
		internal static string CodecReportLine10 { get { return "codec 10\r\n"; } }
		internal static string CodecReportLine11 { get { return "codec 11\r\n"; } }
		internal static string CodecReportLine12 { get { return "codec 12\r\n"; } }
		internal static string CodecReportLine13 { get { return "codec 13\r\n"; } }
		internal static string CodecReportLine14 { get { return "codec 14\r\n"; } }
		internal static string CodecReportLine15 { get { return "codec 15\r\n"; } }
		internal static string CodecReportLine16 { get { return "codec 16\r\n"; } }
		internal static string CodecReportLine17 { get { return "codec 17\r\n"; } }
		internal static string CodecReportLine18 { get { return "codec 18\r\n"; } }
		internal static string CodecReportLine19 { get { return "codec 19\r\n"; } }
		internal static string CodecReportLine20 { get { return "codec 20\r\n"; } }
		internal static string CodecReportLine21 { get { return "codec 21\r\n"; } }
		internal static string CodecReportLine22 { get { return "codec 22\r\n"; } }
	}
}
