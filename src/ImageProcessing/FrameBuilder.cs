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

		private System.Collections.ArrayList imgs = new System.Collections.ArrayList();
		private System.Collections.ArrayList imgDurations = new System.Collections.ArrayList();
		private PixelProcessor crlManager = new PixelProcessor();
		private TextUtil dirManager = new TextUtil();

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
		/// <param name="strInputDirectory">The list file holding the images and their durations.</param>
		/// <param name="strOutputDirectory">The video file name.</param>
		/// <param name="intWidth">Width of the video frames.</param>
		/// <param name="intHeight">Height of the video frames.</param>
		internal bool BuildFrames(string strInputDirectory, string strOutputDirectory, int intWidth,
			int intHeight, string strCodec, bool invertColors, bool useAlternateResize, bool addBorder,
			bool addReflection, bool appendTrailer, bool separateFiles, string initialAVI)
		{
			bool success = true;

			this.imgs.Clear();
			this.imgDurations.Clear();
			PairListReader fd = new PairListReader();
			try
			{
				this.imgs = fd.ReadPairs(strInputDirectory);
				this.imgDurations = fd.GetSecondColumn(strInputDirectory);
			}
			catch (Exception)
			{
				Console.WriteLine(AVIgenerate.Properties.Resources.ListNotRead + strInputDirectory + StringDecoder.DecodeString("\u000B"));
				success = false;
			}

			if (this.imgs.Count != this.imgDurations.Count || this.imgs.Count == 0)
			{
				success = false;
			}

			if (success == true)
			{
				success = this.CreateVideo(strInputDirectory, strOutputDirectory, intWidth, intHeight, strCodec, invertColors, useAlternateResize, addBorder, addReflection, appendTrailer, separateFiles, initialAVI);
			}
			else
			{
				Console.Write(AVIgenerate.Properties.Resources.ListEmptyOrUnreadable);
			}
			return success;
		}


		internal bool ValidateFile(string strGlobalReplacement)
		{
			bool success = true;
			uint uintDivXCode = FrameTiming.DefaultCodec;

			if (strGlobalReplacement != StringDecoder.DecodeString("JŌɌ̈́"))
			{
				uintDivXCode = FrameTiming.GetCodec(strGlobalReplacement);
			}

			if (this.TestCodec(uintDivXCode) == true)
			{
				Console.WriteLine(AVIgenerate.Properties.Resources.adFourCCAccepted + strGlobalReplacement + StringDecoder.DecodeString("("));
			}
			else
			{
				Console.WriteLine(AVIgenerate.Properties.Resources.adUnableToSet + strGlobalReplacement + StringDecoder.DecodeString("("));
				success = false;
			}

			return success;
		}

		private bool CreateVideo(string strInputDirectory, string strOutputDirectory, int intWidth, int intHeight, string strCodec,
			bool invertColors, bool useAlternateResize, bool addBorder, bool addReflection,
			bool appendTrailer, bool separateFiles, string initialAVI)
		{

			//assume boolean true, return false only if there is any error while processing
			bool success = true;

			Color bgColor = Color.Black;

			//tolerance used by the border effect
			int tolerance = 25;

			try
			{
				Console.WriteLine(StringDecoder.DecodeString("KňȮ̡") + this.imgs.Count + AVIgenerate.Properties.Resources.total);

				ImageResizer PNGResize = new ImageResizer();
				if (useAlternateResize == true)
				{
					PNGResize.SetResizeMode(1);
				}
				else
				{
					PNGResize.SetResizeMode(0);
				}

				uint compHandler = FrameTiming.DefaultCodec;
				if (strCodec != StringDecoder.DecodeString("JŌɌ̈́"))
				{
					compHandler = FrameTiming.GetCodec(strCodec);
				}

				//with separate files, every image gets its own video
				string extension = "";
				if (separateFiles == true)
				{
					extension = strOutputDirectory + StringDecoder.DecodeString("^") + dirManager.GetTextAfterLastSeparator(imgs[0].ToString()) + StringDecoder.DecodeString("*Ţɴͨ");
				}
				else
				{
					extension = strOutputDirectory;
				}

				//create the avi file
				VideoEncoder avi = new VideoEncoder(extension, compHandler, 24, intWidth, intHeight);
				avi.IsReady = true;
				try
				{
					Image PNGClone = AVIgenerate.Properties.Resources.ClosingImage;
					Image secondPNGClone = null;
					Image thirdPNGClone = null;
					Bitmap frame = new Bitmap(PNGClone);

					for (int i = 0; i <= imgs.Count - 1; i++)
					{

						if (separateFiles == true)
						{

							//reinit here...
							avi.Release();
							avi.IsReady = true;
							avi = new VideoEncoder(strOutputDirectory + StringDecoder.DecodeString("^") + dirManager.GetTextAfterLastSeparator(imgs[i].ToString()) + StringDecoder.DecodeString("*Ţɴͨ"), compHandler, 24, intWidth, intHeight);

						}


						Console.WriteLine(StringDecoder.DecodeString("!ġ") + imgs[i].ToString() + StringDecoder.DecodeString(";") + imgDurations[i].ToString());
						TransitionRenderer cartoonManager = new TransitionRenderer();

						bool allowSource = true;
						FrameEffect elementType = FrameEffect.Unknown;
						string key = imgs[i].ToString().ToUpper().Replace(StringDecoder.DecodeString("!"), "");
						if (key == StringDecoder.DecodeString("{łɂ͆ф"))
						{
							elementType = FrameEffect.Crossfade;
						}
						else if (key == AVIgenerate.Properties.Resources.VerticalUpKeyword)
						{
							elementType = FrameEffect.VerticalUp;
						}
						else if (key == AVIgenerate.Properties.Resources.VerticalDownKeyword)
						{
							elementType = FrameEffect.VerticalDown;
						}
						else if (key == AVIgenerate.Properties.Resources.HorizontalLeftKeyword)
						{
							elementType = FrameEffect.HorizontalLeft;
						}
						else if (key == AVIgenerate.Properties.Resources.HorizontalRightKeyword)
						{
							elementType = FrameEffect.HorizontalRight;
						}
						else if (key == AVIgenerate.Properties.Resources.SlideDownKeyword)
						{
							elementType = FrameEffect.SlideDown;
						}
						else if (key == AVIgenerate.Properties.Resources.SlideUpKeyword)
						{
							elementType = FrameEffect.SlideUp;
						}
						else if (key == AVIgenerate.Properties.Resources.SlideRightKeyword)
						{
							elementType = FrameEffect.SlideRight;
						}
						else if (key == AVIgenerate.Properties.Resources.SlideLeftKeyword)
						{
							elementType = FrameEffect.SlideLeft;
						}
						else
						{
							allowSource = false;
							PNGClone = Image.FromStream(new System.IO.MemoryStream(System.IO.File.ReadAllBytes(imgs[i].ToString())));
						}


						if (allowSource == true)
						{
							//a transition blends the previous image into the next one
							if (i - 1 >= 0)
							{
								if (imgs[i - 1].ToString().Substring(0, 1) == StringDecoder.DecodeString("\u007F"))
								{
									secondPNGClone = AVIgenerate.Properties.Resources.TransitionEdgeImage;
								}
								else
								{
									secondPNGClone = Image.FromStream(new System.IO.MemoryStream(System.IO.File.ReadAllBytes(imgs[i - 1].ToString())));
								}
							}
							else
							{
								secondPNGClone = AVIgenerate.Properties.Resources.TransitionEdgeImage;
							}

							if (i + 1 < imgs.Count)
							{
								if (imgs[i + 1].ToString().Substring(0, 1) == StringDecoder.DecodeString("\u007F"))
								{
									thirdPNGClone = AVIgenerate.Properties.Resources.TransitionEdgeImage;
								}
								else
								{
									thirdPNGClone = Image.FromStream(new System.IO.MemoryStream(System.IO.File.ReadAllBytes(imgs[i + 1].ToString())));
								}
							}
							else
							{
								thirdPNGClone = AVIgenerate.Properties.Resources.TransitionEdgeImage;
							}
						}


						if (addReflection == true)
						{
							if (allowSource == true)
							{
								secondPNGClone = Effects.CreateReflection(secondPNGClone, true);
								thirdPNGClone = Effects.CreateReflection(thirdPNGClone, true);
							}
							else
							{
								PNGClone = Effects.CreateReflection(PNGClone, true);
							}
						}

						if (invertColors == true)
						{
							if (allowSource == true)
							{
								secondPNGClone = crlManager.InvertColors(secondPNGClone);
								thirdPNGClone = crlManager.InvertColors(thirdPNGClone);
							}
							else
							{
								PNGClone = crlManager.InvertColors(PNGClone);
							}
						}

						if (allowSource == true)
						{
							secondPNGClone = PNGResize.Resize((Bitmap)secondPNGClone, intWidth, intHeight);
							thirdPNGClone = PNGResize.Resize((Bitmap)thirdPNGClone, intWidth, intHeight);
						}

						if (allowSource == true)
						{
							if (addBorder == true)
							{
								secondPNGClone = Effects.AddBorder(secondPNGClone, tolerance, bgColor);
								thirdPNGClone = Effects.AddBorder(thirdPNGClone, tolerance, bgColor);
							}

							cartoonManager.FirstImage = secondPNGClone;
							cartoonManager.SecondImage = thirdPNGClone;
							cartoonManager.FrameCount = int.Parse(imgDurations[i].ToString());

							if (elementType == FrameEffect.Crossfade)
							{
								cartoonManager.BlendFrames();
							}
							if (elementType == FrameEffect.VerticalUp)
							{
								cartoonManager.Render(TransitionKind.VerticalUp);
							}
							if (elementType == FrameEffect.VerticalDown)
							{
								cartoonManager.Render(TransitionKind.VerticalDown);
							}
							if (elementType == FrameEffect.HorizontalLeft)
							{
								cartoonManager.Render(TransitionKind.HorizontalLeft);
							}
							if (elementType == FrameEffect.HorizontalRight)
							{
								cartoonManager.Render(TransitionKind.HorizontalRight);
							}
							if (elementType == FrameEffect.SlideLeft)
							{
								cartoonManager.Render(TransitionKind.SlideLeft);
							}
							if (elementType == FrameEffect.SlideRight)
							{
								cartoonManager.Render(TransitionKind.SlideRight);
							}
							if (elementType == FrameEffect.SlideUp)
							{
								cartoonManager.Render(TransitionKind.SlideUp);
							}
							if (elementType == FrameEffect.SlideDown)
							{
								cartoonManager.Render(TransitionKind.SlideDown);
							}
						}
						else
						{
							frame = new Bitmap(PNGClone);
							if (!(frame.Width == intWidth && frame.Height == intHeight))
							{
								frame = PNGResize.Resize(frame, intWidth, intHeight);
							}
							if (addBorder == true)
							{
								frame = (Bitmap)Effects.AddBorder(frame, tolerance, bgColor);
							}
						}

						//write the frames for the duration of this image
						for (int frameIndex = 1; frameIndex <= System.Convert.ToInt32(imgDurations[i].ToString()); frameIndex += 1)
						{
							if (allowSource == true)
							{
								frame.Dispose();
								frame = new Bitmap(cartoonManager.GetFrame(frameIndex - 1));
								if (!(frame.Width == intWidth && frame.Height == intHeight))
								{
									frame = PNGResize.Resize(frame, intWidth, intHeight);
								}
								avi.AddFrame(frame);
							}
							else
							{
								avi.AddFrame(frame);
							}
							frame.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipX);
						}

					}//for here...

					if ((appendTrailer == true) & (separateFiles == false))
					{
						//append some seconds more of the closing screen
						frame = new Bitmap((Image)AVIgenerate.Properties.Resources.ClosingImage);
						frame = PNGResize.Resize(frame, intWidth, intHeight);
						for (int i = 1; i <= 60; i++)
						{
							avi.AddFrame(frame);
							frame.RotateFlip(RotateFlipType.Rotate180FlipX);
						}
					}
				}
				catch (ArgumentException ex)
				{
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

				if (avi.IsReady == true)
				{
					avi.Release();
					if (separateFiles == true)
					{
						Console.WriteLine(AVIgenerate.Properties.Resources.aviFileNmC + strOutputDirectory + AVIgenerate.Properties.Resources.SplitFilesNote);
					}
					else
					{
						Console.WriteLine(AVIgenerate.Properties.Resources.aviFileNmC + strOutputDirectory);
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


		private bool TestCodec(uint uintHandler)
		{
			bool success = true;
			try
			{

				//this happens once we create the AVI object...
				VideoEncoder avi = new VideoEncoder(AVIgenerate.Properties.Resources._Temp_avi + uintHandler.ToString() + StringDecoder.DecodeString("*Ţɴͨ"), uintHandler, 24, 320, 280);

				try
				{
					System.Drawing.Image PNGClone = AVIgenerate.Properties.Resources.ClosingImage;
					Bitmap Clone = new Bitmap(PNGClone);

					PNGClone = AVIgenerate.Properties.Resources.ClosingImage;
					Clone = new Bitmap(PNGClone);

					ImageResizer resizer = new ImageResizer();

					Clone = resizer.Resize(Clone, 320, 280);

					avi.AddFrame(Clone);
					Clone.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipX);
					avi.AddFrame(Clone);
					Clone.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipX);
					avi.AddFrame(Clone);
					Clone.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipX);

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
					avi.Release();
					success = false;
				}

				try
				{
					System.IO.File.Delete(AVIgenerate.Properties.Resources._Temp_avi + uintHandler.ToString() + StringDecoder.DecodeString("*Ţɴͨ"));
				}
				catch (Exception ex)
				{
					Console.WriteLine(AVIgenerate.Properties.Resources.TestFileNotDeleted + ex.ToString());
				}

			}
			catch (Exception ex)
			{
				throw ex;
			}
			return success;
		}


	}


}
