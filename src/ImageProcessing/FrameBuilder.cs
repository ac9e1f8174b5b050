/*
 * Turns a list of entries and frame counts into AVI video. BuildFrames fills the parallel lists
 * imgs and imgDurations from the list file and checks them before CreateVideo walks them. An image
 * entry is loaded, optionally reflected, inverted, resized and bordered, then written for its
 * count of frames; a keyword entry renders a transition between its neighbours instead. Frames go
 * to one VideoEncoder, or to a new one per entry in split mode. ValidateFile relies on TestCodec,
 * which writes and deletes a three-frame file to see whether a codec works.
 */
#region Using directives

using System;
using System.IO;
using System.Drawing;
using System.Collections;
using ImageEffects;
using Avi.Conversion;

#endregion
namespace ImageProcessing
{
	/// <summary>
	///		Builds video files from a list of images and their durations.
	///	</summary>
	internal class FrameBuilder
	{

		/// <summary>
		/// Entries from the list. Index i pairs with imgDurations[i], the frame count for that
		/// entry.
		/// </summary>
		private System.Collections.ArrayList imgs = new System.Collections.ArrayList();
		private System.Collections.ArrayList imgDurations = new System.Collections.ArrayList();
		private PixelProcessor pixelProcessor = new PixelProcessor();
		private TextUtil textUtil = new TextUtil();

		/// <summary>
		/// Unknown marks a plain image entry. The other values are chosen from the entry's keyword.
		/// </summary>
		public enum FrameEffect : int
		{
			Unknown = -1,
			VerticalDown = 0,
			VerticalUp = 1,
			HorizontalLeft = 2,
			HorizontalRight = 3,
			SlideUp = 4,
			SlideDown = 5,
			SlideRight = 6,
			SlideLeft = 7,
			Crossfade = 8,
		}


		/// <summary>
		/// Reads the list of images and durations and writes them into a video.
		/// </summary>
		/// <param name="strListFile">The list file holding the images and their durations.</param>
		/// <param name="strVideoFile">The video file name.</param>
		/// <param name="intWidth">Width of the video frames.</param>
		/// <param name="intHeight">Height of the video frames.</param>
		internal bool BuildFrames(string strListFile, string strVideoFile, int intWidth,
			int intHeight, string strCodec, bool invertColors, bool useAlternateResize, bool addBorder,
			bool addReflection, bool appendTrailer, bool separateFiles, string initialAVI)
		{
			bool success = true;

			// The lists are cleared first, so a failed read leaves them empty and the count check
			// below rejects them.
			this.imgs.Clear();
			this.imgDurations.Clear();
			PairListReader reader = new PairListReader();
			try
			{
				// The same file is read twice, once for the entries and once for their second
				// column.
				this.imgs = reader.ReadPairs(strListFile);
				this.imgDurations = reader.GetSecondColumn(strListFile);
			}
			catch (Exception)
			{
				Console.WriteLine(AVIgenerate.Properties.Resources.ListNotRead + strListFile + StringDecoder.DecodeString("\u000B"));
				success = false;
			}

			// Mismatched lengths, such as 5 entries with 4 durations, or an empty list stop the
			// run before any file is made.
			if (this.imgs.Count != this.imgDurations.Count || this.imgs.Count == 0)
			{
				success = false;
			}

			if (success == true)
			{
				success = this.CreateVideo(strListFile, strVideoFile, intWidth, intHeight, strCodec, invertColors, useAlternateResize, addBorder, addReflection, appendTrailer, separateFiles, initialAVI);
			}
			else
			{
				Console.Write(AVIgenerate.Properties.Resources.ListEmptyOrUnreadable);
			}
			return success;
		}


		/// <summary>
		/// Prints whether the codec can write a test video and returns that result.
		/// </summary>
		internal bool ValidateFile(string strCodec)
		{
			bool success = true;
			uint uintHandler = FrameTiming.DefaultCodec;

			// A codec name equal to a fixed decoded name keeps FrameTiming.DefaultCodec. Any other
			// name is mapped through GetCodec.
			if (strCodec != StringDecoder.DecodeString("JŌɌ̈́"))
			{
				uintHandler = FrameTiming.GetCodec(strCodec);
			}

			if (this.TestCodec(uintHandler) == true)
			{
				Console.WriteLine(AVIgenerate.Properties.Resources.adFourCCAccepted + strCodec + StringDecoder.DecodeString("("));
			}
			else
			{
				Console.WriteLine(AVIgenerate.Properties.Resources.adUnableToSet + strCodec + StringDecoder.DecodeString("("));
				success = false;
			}

			return success;
		}

		private bool CreateVideo(string strListFile, string strVideoFile, int intWidth, int intHeight, string strCodec,
			bool invertColors, bool useAlternateResize, bool addBorder, bool addReflection,
			bool appendTrailer, bool separateFiles, string initialAVI)
		{

			//assume boolean true, return false only if there is any error while processing
			bool success = true;

			Color borderColor = Color.Black;

			//width of the border
			int borderWidth = 25;

			try
			{
				Console.WriteLine(StringDecoder.DecodeString("KňȮ̡") + this.imgs.Count + AVIgenerate.Properties.Resources.total);

				ImageResizer resizer = new ImageResizer();
				if (useAlternateResize == true)
				{
					resizer.SetResizeMode(1);
				}
				else
				{
					resizer.SetResizeMode(0);
				}

				uint compHandler = FrameTiming.DefaultCodec;
				if (strCodec != StringDecoder.DecodeString("JŌɌ̈́"))
				{
					compHandler = FrameTiming.GetCodec(strCodec);
				}

				//with separate files, every image gets its own video
				string fileName = "";
				// In split mode the file name joins the output path, a fixed joiner, the entry
				// text after its last separator and a fixed ending.
				if (separateFiles == true)
				{
					fileName = strVideoFile + StringDecoder.DecodeString("^") + textUtil.GetTextAfterLastSeparator(imgs[0].ToString()) + StringDecoder.DecodeString("*Ţɴͨ");
				}
				else
				{
					fileName = strVideoFile;
				}

				//create the avi file
				VideoEncoder avi = new VideoEncoder(fileName, compHandler, 24, intWidth, intHeight);
				// IsReady is set before writing. Its value after the loop decides below whether
				// the encoder is released and success reported, or an exception is thrown.
				avi.IsReady = true;
				try
				{
					// image starts as the closing screen so it is never null, and frame starts as
					// a copy of it.
					Image image = AVIgenerate.Properties.Resources.ClosingImage;
					Image previousImage = null;
					Image nextImage = null;
					Bitmap frame = new Bitmap(image);

					for (int i = 0; i <= imgs.Count - 1; i++)
					{

						// At the first entry this releases the encoder created above and reopens
						// the same name, so each file gets only its own entry's frames.
						if (separateFiles == true)
						{

							//reinit here...
							avi.Release();
							avi.IsReady = true;
							avi = new VideoEncoder(strVideoFile + StringDecoder.DecodeString("^") + textUtil.GetTextAfterLastSeparator(imgs[i].ToString()) + StringDecoder.DecodeString("*Ţɴͨ"), compHandler, 24, intWidth, intHeight);

						}


						Console.WriteLine(StringDecoder.DecodeString("!ġ") + imgs[i].ToString() + StringDecoder.DecodeString(";") + imgDurations[i].ToString());
						TransitionRenderer transition = new TransitionRenderer();

						bool isTransition = true;
						FrameEffect effect = FrameEffect.Unknown;
						// Keywords ignore case: the entry is upper-cased and one decoded character
						// is removed, so tieup matches TIEUP and selects SlideLeft.
						string key = imgs[i].ToString().ToUpper().Replace(StringDecoder.DecodeString("!"), "");
						if (key == StringDecoder.DecodeString("{łɂ͆ф"))
						{
							effect = FrameEffect.Crossfade;
						}
						else if (key == AVIgenerate.Properties.Resources.VerticalUpKeyword)
						{
							effect = FrameEffect.VerticalUp;
						}
						else if (key == AVIgenerate.Properties.Resources.VerticalDownKeyword)
						{
							effect = FrameEffect.VerticalDown;
						}
						else if (key == AVIgenerate.Properties.Resources.HorizontalLeftKeyword)
						{
							effect = FrameEffect.HorizontalLeft;
						}
						else if (key == AVIgenerate.Properties.Resources.HorizontalRightKeyword)
						{
							effect = FrameEffect.HorizontalRight;
						}
						else if (key == AVIgenerate.Properties.Resources.SlideDownKeyword)
						{
							effect = FrameEffect.SlideDown;
						}
						else if (key == AVIgenerate.Properties.Resources.SlideUpKeyword)
						{
							effect = FrameEffect.SlideUp;
						}
						else if (key == AVIgenerate.Properties.Resources.SlideRightKeyword)
						{
							effect = FrameEffect.SlideRight;
						}
						else if (key == AVIgenerate.Properties.Resources.SlideLeftKeyword)
						{
							effect = FrameEffect.SlideLeft;
						}
						else
						{
							isTransition = false;
							// Any entry that is not a keyword is read as an image file. The bytes
							// are loaded fully, so the image does not keep the file open.
							image = Image.FromStream(new System.IO.MemoryStream(System.IO.File.ReadAllBytes(imgs[i].ToString())));
						}


						// The neighbours supply the transition's two pictures: for A.jpg, TIEUP,
						// B.jpg the previous one is A.jpg and the next B.jpg. At either end of the
						// list, or when the neighbour starts with a decoded marker, the blank
						// TransitionEdgeImage is used.
						if (isTransition == true)
						{
							//a transition blends the previous image into the next one
							if (i - 1 >= 0)
							{
								// An empty neighbour entry makes Substring throw, and the
								// ArgumentException handler below reports it.
								if (imgs[i - 1].ToString().Substring(0, 1) == StringDecoder.DecodeString("\u007F"))
								{
									previousImage = AVIgenerate.Properties.Resources.TransitionEdgeImage;
								}
								else
								{
									previousImage = Image.FromStream(new System.IO.MemoryStream(System.IO.File.ReadAllBytes(imgs[i - 1].ToString())));
								}
							}
							else
							{
								previousImage = AVIgenerate.Properties.Resources.TransitionEdgeImage;
							}

							if (i + 1 < imgs.Count)
							{
								if (imgs[i + 1].ToString().Substring(0, 1) == StringDecoder.DecodeString("\u007F"))
								{
									nextImage = AVIgenerate.Properties.Resources.TransitionEdgeImage;
								}
								else
								{
									nextImage = Image.FromStream(new System.IO.MemoryStream(System.IO.File.ReadAllBytes(imgs[i + 1].ToString())));
								}
							}
							else
							{
								nextImage = AVIgenerate.Properties.Resources.TransitionEdgeImage;
							}
						}


						// Effects run in this order: reflection, then inversion, then resizing to
						// the output size, then the border.
						if (addReflection == true)
						{
							if (isTransition == true)
							{
								previousImage = Effects.CreateReflection(previousImage, true);
								nextImage = Effects.CreateReflection(nextImage, true);
							}
							else
							{
								image = Effects.CreateReflection(image, true);
							}
						}

						if (invertColors == true)
						{
							if (isTransition == true)
							{
								previousImage = pixelProcessor.InvertColors(previousImage);
								nextImage = pixelProcessor.InvertColors(nextImage);
							}
							else
							{
								image = pixelProcessor.InvertColors(image);
							}
						}

						if (isTransition == true)
						{
							// Transition pictures are always resized and must be Bitmap instances
							// for the casts. Plain images are resized only when their size
							// differs.
							previousImage = resizer.Resize((Bitmap)previousImage, intWidth, intHeight);
							nextImage = resizer.Resize((Bitmap)nextImage, intWidth, intHeight);
						}

						if (isTransition == true)
						{
							if (addBorder == true)
							{
								previousImage = Effects.AddBorder(previousImage, borderWidth, borderColor);
								nextImage = Effects.AddBorder(nextImage, borderWidth, borderColor);
							}

							transition.FirstImage = previousImage;
							transition.SecondImage = nextImage;
							// The duration is parsed as the transition's frame count. A
							// non-numeric value throws, and the general handler ends the run.
							transition.FrameCount = int.Parse(imgDurations[i].ToString());

							// effect holds one value, so exactly one of these renders. Unknown
							// never gets here, because it means isTransition is false.
							if (effect == FrameEffect.Crossfade)
							{
								transition.BlendFrames();
							}
							if (effect == FrameEffect.VerticalUp)
							{
								transition.Render(TransitionKind.VerticalUp);
							}
							if (effect == FrameEffect.VerticalDown)
							{
								transition.Render(TransitionKind.VerticalDown);
							}
							if (effect == FrameEffect.HorizontalLeft)
							{
								transition.Render(TransitionKind.HorizontalLeft);
							}
							if (effect == FrameEffect.HorizontalRight)
							{
								transition.Render(TransitionKind.HorizontalRight);
							}
							if (effect == FrameEffect.SlideLeft)
							{
								transition.Render(TransitionKind.SlideLeft);
							}
							if (effect == FrameEffect.SlideRight)
							{
								transition.Render(TransitionKind.SlideRight);
							}
							if (effect == FrameEffect.SlideUp)
							{
								transition.Render(TransitionKind.SlideUp);
							}
							if (effect == FrameEffect.SlideDown)
							{
								transition.Render(TransitionKind.SlideDown);
							}
						}
						else
						{
							frame = new Bitmap(image);
							if (!(frame.Width == intWidth && frame.Height == intHeight))
							{
								frame = resizer.Resize(frame, intWidth, intHeight);
							}
							if (addBorder == true)
							{
								frame = (Bitmap)Effects.AddBorder(frame, borderWidth, borderColor);
							}
						}

						//write the frames for the duration of this image
						for (int frameIndex = 1; frameIndex <= System.Convert.ToInt32(imgDurations[i].ToString()); frameIndex += 1)
						{
							// Runs once per frame of the entry's duration, so 48 gives 48 writes,
							// and 0 or a negative value gives none.
							if (isTransition == true)
							{
								frame.Dispose();
								// Transition frames are indexed from 0, so write 1 takes frame 0.
								// Each frame is resized if the renderer returns another size.
								frame = new Bitmap(transition.GetFrame(frameIndex - 1));
								if (!(frame.Width == intWidth && frame.Height == intHeight))
								{
									frame = resizer.Resize(frame, intWidth, intHeight);
								}
								avi.AddFrame(frame);
							}
							else
							{
								avi.AddFrame(frame);
							}
							// Every write is followed by a vertical flip of the same bitmap. The
							// trailer and TestCodec keep this write-then-flip order.
							frame.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipX);
						}

					}//for here...

					// The trailer goes only into a single output file: 60 frames of the resized
					// closing screen.
					if ((appendTrailer == true) & (separateFiles == false))
					{
						//append some seconds more of the closing screen
						frame = new Bitmap(AVIgenerate.Properties.Resources.ClosingImage);
						frame = resizer.Resize(frame, intWidth, intHeight);
						for (int i = 1; i <= 60; i++)
						{
							avi.AddFrame(frame);
							frame.RotateFlip(RotateFlipType.Rotate180FlipX);
						}
					}
				}
				catch (ArgumentException ex)
				{
					// ArgumentOutOfRangeException also lands here because it derives from
					// ArgumentException. Any failure inside the loop only sets success to false,
					// and the encoder is still released below if IsReady holds.
					success = false;
					Console.WriteLine("(ENGINE - BMP init failed)" + ex.ToString());
				}
				catch (System.AccessViolationException)
				{
					success = false;
					Console.WriteLine(AVIgenerate.Properties.Resources.avmAccessViolation);
				}
				catch (Exception ex)
				{
					success = false;
					Console.WriteLine(AVIgenerate.Properties.Resources.avmUnkownTypeError + ex.ToString());
				}

				// If IsReady is false the run ends with an exception, which the outer handler
				// passes on, so the caller sees an exception rather than false.
				if (avi.IsReady == true)
				{
					avi.Release();
					if (separateFiles == true)
					{
						Console.WriteLine(AVIgenerate.Properties.Resources.aviFileNmC + strVideoFile + AVIgenerate.Properties.Resources.SplitFilesNote);
					}
					else
					{
						Console.WriteLine(AVIgenerate.Properties.Resources.aviFileNmC + strVideoFile);
					}
				}
				else
				{
					Console.WriteLine(AVIgenerate.Properties.Resources.avmNoCodecAvail);
					throw new Exception(AVIgenerate.Properties.Resources.eaNoCodecsAvail);
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
			return success;

		}


		/// <summary>
		/// Writes three frames of the 320x280 closing screen to a temporary file named from
		/// _Temp_avi and the handler number, then deletes that file. The result is true only if the
		/// encoder is still ready after the writes.
		/// </summary>
		private bool TestCodec(uint uintHandler)
		{
			bool success = true;
			try
			{

				//this happens once we create the AVI object...
				VideoEncoder avi = new VideoEncoder(AVIgenerate.Properties.Resources._Temp_avi + uintHandler.ToString() + StringDecoder.DecodeString("*Ţɴͨ"), uintHandler, 24, 320, 280);

				try
				{
					System.Drawing.Image image = AVIgenerate.Properties.Resources.ClosingImage;
					Bitmap frame = new Bitmap(image);

					image = AVIgenerate.Properties.Resources.ClosingImage;
					frame = new Bitmap(image);

					ImageResizer resizer = new ImageResizer();

					frame = resizer.Resize(frame, 320, 280);

					avi.AddFrame(frame);
					frame.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipX);
					avi.AddFrame(frame);
					frame.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipX);
					avi.AddFrame(frame);
					frame.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipX);

					if (avi.IsReady == true)
					{
						avi.Release();
						success = true;
					}
					else
					{
						avi.Release();
						success = false;
					}

				}
				catch (Exception)
				{
					// A failure while writing still releases the encoder before the file is
					// deleted.
					avi.Release();
					success = false;
				}

				try
				{
					// Deletion is always tried. If it fails, the message is printed and the codec
					// result stands.
					System.IO.File.Delete(AVIgenerate.Properties.Resources._Temp_avi + uintHandler.ToString() + StringDecoder.DecodeString("*Ţɴͨ"));
				}
				catch (Exception ex)
				{
					Console.WriteLine(AVIgenerate.Properties.Resources.TestFileNotDeleted + ex.ToString());
				}

			}
			catch (Exception ex)
			{
				// Only a failure in creating the encoder reaches this handler, and it goes to the
				// caller.
				throw ex;
			}
			return success;
		}


	}


}
