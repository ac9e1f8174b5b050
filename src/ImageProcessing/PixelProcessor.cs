/*
 * Edits bitmap pixels directly through locked 24-bit buffers. InvertColors negates each colour
 * byte of a copy of the image. FlipImage builds a per-pixel offset table and passes it to
 * RemapPixels, which fills the target from an unaltered clone so that earlier writes never affect
 * later reads.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace ImageProcessing
{
	internal class PixelProcessor
	{
		public unsafe Bitmap InvertColors(Image image)
		{
			Bitmap bitmap = new Bitmap(image);
			try
			{
				BitmapData bitmapData = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
				int stride = bitmapData.Stride;
				byte* ptr = (byte*)bitmapData.Scan0;
				// Each row holds width*3 colour bytes followed by padding up to the stride, and
				// the pointer skips that padding at the end of the row.
				int padding = stride - bitmap.Width * 3;
				int rowBytes = bitmap.Width * 3;
				for (int i = 0; i < bitmap.Height; i++)
				{
					for (int j = 0; j < rowBytes; j++)
					{
						*ptr = (byte)(255 - *ptr);
						ptr++;
					}
					ptr += padding;
				}
				bitmap.UnlockBits(bitmapData);
			}
			catch (Exception ex)
			{
				throw ex;
			}
			return bitmap;
		}

		public unsafe static bool RemapPixels(Bitmap target, Point[,] offsets)
		{
			try
			{
				Bitmap source = (Bitmap)target.Clone();
				BitmapData bitmapData = target.LockBits(new Rectangle(0, 0, target.Width, target.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
				BitmapData sourceData = source.LockBits(new Rectangle(0, 0, source.Width, source.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
				int stride = bitmapData.Stride;
				byte* ptr = (byte*)bitmapData.Scan0;
				// The clone has the same size and format, so the target's stride also addresses
				// it. Every (i + offsetX, j + offsetY) must lie inside the image, since no index
				// is checked.
				byte* sourcePtr = (byte*)sourceData.Scan0;
				int padding = bitmapData.Stride - target.Width * 3;
				int width = target.Width;
				int height = target.Height;
				for (int j = 0; j < height; j++)
				{
					for (int i = 0; i < width; i++)
					{
						int offsetX = offsets[i, j].X;
						int offsetY = offsets[i, j].Y;
						*ptr = sourcePtr[(j + offsetY) * stride + (i + offsetX) * 3];
						ptr[1] = sourcePtr[(j + offsetY) * stride + (i + offsetX) * 3 + 1];
						ptr[2] = sourcePtr[(j + offsetY) * stride + (i + offsetX) * 3 + 2];
						ptr += 3;
					}
					ptr += padding;
				}
				target.UnlockBits(bitmapData);
				source.UnlockBits(sourceData);
				source.Dispose();
			}
			catch (Exception ex)
			{
				throw ex;
			}
			return true;
		}

		internal Image FlipImage(Image image, bool flipHorizontal, bool flipVertical)
		{
			Bitmap bitmap = new Bitmap(image);
			try
			{
				Point[,] offsets = new Point[bitmap.Width, bitmap.Height];
				int width = bitmap.Width;
				int height = bitmap.Height;
				for (int i = 0; i < width; i++)
				{
					for (int j = 0; j < height; j++)
					{
						// Each offset is the mirrored coordinate minus the current one. For width
						// 4 with a horizontal flip, x = 0 gets offset 3 and reads from x = 3;
						// without a flip the offset is 0.
						offsets[i, j].X = (flipHorizontal ? (width - (i + 1)) : i) - i;
						offsets[i, j].Y = (flipVertical ? (height - (j + 1)) : j) - j;
					}
				}
				PixelProcessor.RemapPixels(bitmap, offsets);
			}
			catch (Exception ex)
			{
				throw ex;
			}
			return bitmap;
		}
	}
}
