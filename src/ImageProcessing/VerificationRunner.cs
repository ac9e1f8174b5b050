/*
 * Drives FrameBuilder in two ways: RunAndReport builds output from a list file with the given
 * options, and WriteReport probes a fixed sequence of codec names through ValidateName to list
 * which ones pass. Results go to the console and, unless console-only output is requested, to text
 * files whose names come from the project resources. Each build or probe creates its own
 * FrameBuilder, so no builder state carries over between calls.
 */
using System;
using System.IO;


namespace ImageProcessing
{
	/// <summary>
	///	Runs the frame builder and the codec checks, and reports their results.
	/// </summary>
	internal class VerificationRunner
	{
		/// <param name="boolConsoleOnly">When false, the result is also written to a text file.</param>
		public bool RunAndReport(bool boolConsoleOnly, string strListFile, string strVideoFile, int intWidth, int intHeight, string strCodec, bool invertColors, bool useAlternateResize, bool addBorder, bool addReflection, bool appendTrailer, bool separateFiles, string initialAVI)
		{

			//assume first it will go well
			bool success = true;

			try
			{
				FrameBuilder builder = new FrameBuilder();

				// The initial true is replaced by whatever BuildFrames returns; if BuildFrames
				// throws, no result file is written and the exception propagates to the caller.
				success = builder.BuildFrames(strListFile, strVideoFile, intWidth, intHeight, strCodec, invertColors, useAlternateResize, addBorder, addReflection, appendTrailer, separateFiles, initialAVI);

				if (success == false)
				{
					Console.WriteLine(AVIgenerate.Properties.Resources.blCreatingProcessFailed);
				}


				//log result to a file
				if (boolConsoleOnly == false)
				{
					// The file receives the text True or False and is overwritten on each run.
					File.WriteAllText(AVIgenerate.Properties.Resources.blReturnValuesTxt, success.ToString());
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
			return success;
		}


		/// <summary>
		///		Checks a fixed set of codecs and writes down which of them are usable.
		/// </summary>
		/// <param name="boolConsoleOnly">When false, the report is also written to a text file.</param>
		internal void WriteReport(bool boolConsoleOnly)
		{
			try
			{
				string text = "";

				// Each probe's outcome decides whether its line joins the report, so the order of
				// these checks is the order of the report's lines. Every ValidateName call also
				// overwrites the single check file, which therefore ends up holding only the last
				// probe's result.
				if (this.ValidateName(StringDecoder.DecodeString("JŌɌ̈́"), false) == true)
				{
					text = text + StringDecoder.DecodeString("JŬɬͤ");
				}
				// This line break is appended even when the first probe fails, so the report's
				// first line can be empty.
				text = text + "\r\n";

				if (this.ValidateName(StringDecoder.DecodeString("\\ŕɋͅ"), false) == true)
				{
					text = text + AVIgenerate.Properties.Resources.CodecReportLine02;
				}
				if (this.ValidateName(StringDecoder.DecodeString("@Ŋɔ͙"), false) == true)
				{
					text = text + AVIgenerate.Properties.Resources.CodecReportLine03;
				}
				if (this.ValidateName(StringDecoder.DecodeString("Iķɑ̳"), false) == true)
				{
					text = text + AVIgenerate.Properties.Resources.CodecReportLine04;
				}
				if (this.ValidateName(StringDecoder.DecodeString("VŗȰ̰"), false) == true)
				{
					text = text + AVIgenerate.Properties.Resources.CodecReportLine05;
				}
				if (this.ValidateName(StringDecoder.DecodeString("MőȰ̰"), false) == true)
				{
					text = text + AVIgenerate.Properties.Resources.CodecReportLine06;
				}
				if (this.ValidateName(StringDecoder.DecodeString("Mŕȱ̱"), false) == true)
				{
					text = text + AVIgenerate.Properties.Resources.CodecReportLine07;
				}
				if (this.ValidateName(StringDecoder.DecodeString("Mŕȱ̳"), false) == true)
				{
					text = text + AVIgenerate.Properties.Resources.CodecReportLine08;
				}
				if (this.ValidateName(StringDecoder.DecodeString("Mŕȶ̱"), false) == true)
				{
					text = text + AVIgenerate.Properties.Resources.CodecReportLine09;
				}
				if (this.ValidateName(StringDecoder.DecodeString("Mŕȷ̱"), false) == true)
				{
					text = text + AVIgenerate.Properties.Resources.CodecReportLine10;
				}
				if (this.ValidateName(StringDecoder.DecodeString("MőɃ͖"), false) == true)
				{
					text = text + AVIgenerate.Properties.Resources.CodecReportLine11;
				}
				if (this.ValidateName(StringDecoder.DecodeString("]ŀȳ̳"), false) == true)
				{
					text = text + AVIgenerate.Properties.Resources.CodecReportLine12;
				}
				if (this.ValidateName(StringDecoder.DecodeString("MŚɗ͗"), false) == true)
				{
					text = text + AVIgenerate.Properties.Resources.CodecReportLine13;
				}
				if (this.ValidateName(StringDecoder.DecodeString("]Ŗɔ̸"), false) == true)
				{
					text = text + AVIgenerate.Properties.Resources.CodecReportLine14;
				}
				if (this.ValidateName(StringDecoder.DecodeString("]ŕȻ̳"), false) == true)
				{
					text = text + AVIgenerate.Properties.Resources.CodecReportLine15;
				}
				if (this.ValidateName(StringDecoder.DecodeString("]Ŗɛ̳"), false) == true)
				{
					text = text + AVIgenerate.Properties.Resources.CodecReportLine16;
				}
				if (this.ValidateName(StringDecoder.DecodeString("IőɎ̈́"), false) == true)
				{
					text = text + AVIgenerate.Properties.Resources.CodecReportLine17;
				}
				if (this.ValidateName(StringDecoder.DecodeString("SŎɔ̰"), false) == true)
				{
					text = text + AVIgenerate.Properties.Resources.CodecReportLine18;
				}
				if (this.ValidateName(StringDecoder.DecodeString("SŎɔ̳"), false) == true)
				{
					text = text + AVIgenerate.Properties.Resources.CodecReportLine19;
				}
				if (this.ValidateName(StringDecoder.DecodeString("SŎɔ̲"), false) == true)
				{
					text = text + AVIgenerate.Properties.Resources.CodecReportLine20;
				}
				if (this.ValidateName(StringDecoder.DecodeString("IŐɔ͂"), false) == true)
				{
					text = text + AVIgenerate.Properties.Resources.CodecReportLine21;
				}
				if (this.ValidateName(StringDecoder.DecodeString("Gŕɋͅ"), false) == true)
				{
					text = text + AVIgenerate.Properties.Resources.CodecReportLine22;
				}
				// The console copy adds the value of the boolConsoleOnly flag after the report
				// text.
				Console.WriteLine(StringDecoder.DecodeString("\u000B") + text + StringDecoder.DecodeString("\u000B") + boolConsoleOnly);
				if (boolConsoleOnly == false)
				{
					// The report file is written as UTF-16 text through Encoding.Unicode and
					// replaces any earlier report.
					System.IO.File.WriteAllText(AVIgenerate.Properties.Resources.CodecReportFile, text, System.Text.Encoding.Unicode);
				}

			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Asks a new FrameBuilder to validate one codec name and returns its answer, recording the
		/// same outcome in the check file on every call.
		/// </summary>
		internal bool ValidateName(string strCodec, bool boolLogOnly)
		{
			//again, to start positive
			bool success = true;

			try
			{
				FrameBuilder builder = new FrameBuilder();

				success = builder.ValidateFile(strCodec);
				// The write happens after every validation, so callers that probe many names in
				// turn leave only the latest result on disk.
				System.IO.File.WriteAllText(AVIgenerate.Properties.Resources.CodecCheckFile, success.ToString());
			}
			catch (Exception ex)
			{
				throw ex;
			}

			return success;
		}

	}

}
