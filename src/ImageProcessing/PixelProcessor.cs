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
				IntPtr scan = bitmapData.Scan0;
				byte* ptr = (byte*)(void*)scan;
				int padding = stride - bitmap.Width * 3;
				int rowBytes = bitmap.Width * 3;
				for (int i = 0; i < bitmap.Height; i++)
				{
					for (int j = 0; j < rowBytes; j++)
					{
						*ptr = (byte)(255 - (int)(*ptr));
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
				Bitmap bitmap = (Bitmap)target.Clone();
				BitmapData bitmapData = target.LockBits(new Rectangle(0, 0, target.Width, target.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
				BitmapData bitmapData2 = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
				int stride = bitmapData.Stride;
				IntPtr scan = bitmapData.Scan0;
				IntPtr scan2 = bitmapData2.Scan0;
				byte* ptr = (byte*)(void*)scan;
				byte* ptr2 = (byte*)(void*)scan2;
				int padding = bitmapData.Stride - target.Width * 3;
				int width = target.Width;
				int height = target.Height;
				for (int j = 0; j < height; j++)
				{
					for (int i = 0; i < width; i++)
					{
						int offsetX = offsets[i, j].X;
						int offsetY = offsets[i, j].Y;
						*ptr = ptr2[(j + offsetY) * stride + (i + offsetX) * 3];
						ptr[1] = ptr2[(j + offsetY) * stride + (i + offsetX) * 3 + 1];
						ptr[2] = ptr2[(j + offsetY) * stride + (i + offsetX) * 3 + 2];
						ptr += 3;
					}
					ptr += padding;
				}
				target.UnlockBits(bitmapData);
				bitmap.UnlockBits(bitmapData2);
				bitmap.Dispose();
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
				Point[,] array = new Point[bitmap.Width, bitmap.Height];
				int width = bitmap.Width;
				int height = bitmap.Height;
				for (int i = 0; i < width; i++)
				{
					for (int j = 0; j < height; j++)
					{
						array[i, j].X = (flipHorizontal ? (width - (i + 1)) : i) - i;
						array[i, j].Y = (flipVertical ? (height - (j + 1)) : j) - j;
					}
				}
				PixelProcessor.RemapPixels(bitmap, array);
			}
			catch (Exception ex)
			{
				throw ex;
			}
			return bitmap;
		}
	}
}
