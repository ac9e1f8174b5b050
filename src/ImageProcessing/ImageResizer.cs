/*
 * Resizes a bitmap into a new one of the requested size, using the mode set through SetResizeMode
 * before Resize is called. Mode 0 stretches the whole source over the target. Modes 1 and 2 go
 * through FitImage, which keeps the aspect ratio and centres the picture. FitImage hands the
 * source to FitRectangle through the static fitSource field, which every instance shares.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace ImageProcessing
{
	internal class ImageResizer
	{
		public void SetResizeMode(int mode)
		{
			this.resizeMode = mode;
		}

		/// <summary>
		/// Any mode other than 0, 1 or 2 returns the newly allocated bitmap with nothing drawn on
		/// it.
		/// </summary>
		public Bitmap Resize(Bitmap source, int width, int height)
		{
			Bitmap bitmap = new Bitmap(width, height);
			try
			{
				if (this.resizeMode == 0)
				{
					Graphics graphics = Graphics.FromImage(bitmap);
					try
					{
						graphics.DrawImage(source, 0, 0, width, height);
					}
					finally
					{
						if (graphics != null)
						{
							graphics.Dispose();
						}
					}
				}
				if (this.resizeMode == 2)
				{
					// The preallocated bitmap is released because FitImage returns a bitmap of its
					// own.
					bitmap.Dispose();
					bitmap = ImageResizer.FitImage(source, 0, width, height);
				}
				if (this.resizeMode == 1)
				{
					bitmap.Dispose();
					bool letterbox = true;
					if (letterbox)
					{
						bitmap = ImageResizer.FitImage(source, 0, width, height);
					}
					else
					{
						bitmap = ImageResizer.ScaleToFill(source, width, height, 1);
					}
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
			return bitmap;
		}

		private static Bitmap ScaleToFill(Bitmap source, int dstWidth, int dstHeight, int alignment)
		{
			int width = source.Width;
			int height = source.Height;
			int srcX = 0;
			int srcY = 0;
			int dstX = 0;
			int dstY = 0;
			float scale = 0f;
			// The larger ratio wins, so the scaled image covers the target and the excess is cut
			// off. A 400x200 source into 100x100 gives ratios 0.25 and 0.5 and scale 0.5, which
			// produces a 200x100 image at dstX = -50 and crops 50 pixels from each side.
			float widthRatio = (float)dstWidth / width;
			float heightRatio = (float)dstHeight / height;
			if (heightRatio < widthRatio)
			{
				scale = widthRatio;
				// Alignment 1 keeps the top edge and 2 keeps the bottom edge; any other value
				// centres the overflow.
				switch (alignment)
				{
				case 1:
					dstY = 0;
					break;
				case 2:
					dstY = (int)(dstHeight - height * scale);
					break;
				default:
					dstY = (int)((dstHeight - height * scale) / 2f);
					break;
				}
			}
			else
			{
				scale = heightRatio;
				// Alignment 3 keeps the left edge and 4 keeps the right edge; any other value
				// centres the overflow.
				switch (alignment)
				{
				case 3:
					dstX = 0;
					break;
				case 4:
					dstX = (int)(dstWidth - width * scale);
					break;
				default:
					dstX = (int)((dstWidth - width * scale) / 2f);
					break;
				}
			}
			int scaledWidth = (int)(width * scale);
			int scaledHeight = (int)(height * scale);
			Bitmap bitmap = new Bitmap(dstWidth, dstHeight, PixelFormat.Format24bppRgb);
			try
			{
				bitmap.SetResolution(source.HorizontalResolution, source.VerticalResolution);
				Graphics graphics = Graphics.FromImage(bitmap);
				graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
				graphics.DrawImage(source, new Rectangle(dstX, dstY, scaledWidth, scaledHeight), new Rectangle(srcX, srcY, width, height), GraphicsUnit.Pixel);
				graphics.Dispose();
			}
			catch (Exception ex)
			{
				throw ex;
			}
			return bitmap;
		}

		private static Rectangle FitRectangle(Rectangle bounds)
		{
			Rectangle rectangle = new Rectangle(bounds.Location, bounds.Size);
			try
			{
				// Compares aspect ratios by cross-multiplying in integers. When the bounds are
				// relatively wider, the width shrinks and the rectangle is centred horizontally,
				// so 200x100 bounds with a square source give width 100 at X + 50.
				if (rectangle.Height * ImageResizer.fitSource.Width <= rectangle.Width * ImageResizer.fitSource.Height)
				{
					rectangle.Width = rectangle.Height * ImageResizer.fitSource.Width / ImageResizer.fitSource.Height;
					rectangle.X += (bounds.Width - rectangle.Width) / 2;
				}
				else
				{
					rectangle.Height = rectangle.Width * ImageResizer.fitSource.Height / ImageResizer.fitSource.Width;
					rectangle.Y += (bounds.Height - rectangle.Height) / 2;
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
			return rectangle;
		}

		private static Bitmap FitImage(Bitmap source, int unused, int width, int height)
		{
			Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
			try
			{
				// libgdiplus gives a new bitmap no resolution (0), which SetResolution refuses
				if (source.HorizontalResolution > 0)
					bitmap.SetResolution(source.HorizontalResolution, source.VerticalResolution);
				Graphics graphics = Graphics.FromImage(bitmap);
				graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
				// FitRectangle reads the source dimensions from this static field, so it must be
				// set before that call.
				ImageResizer.fitSource = source;
				Rectangle rectangle = ImageResizer.FitRectangle(new Rectangle(ImageResizer.left, ImageResizer.top, width, height));
				graphics.DrawImage(source, rectangle, new Rectangle(0, 0, source.Width, source.Height), GraphicsUnit.Pixel);
				graphics.Dispose();
			}
			catch (Exception ex)
			{
				throw ex;
			}
			return bitmap;
		}

		private int resizeMode = 0;

		private static int top = 0;

		private static int left = 0;

		private static Image fitSource = null;
	}
}
