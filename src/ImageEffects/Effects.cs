using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace ImageEffects
{
	public static class Effects
	{
		public static Image CreateReflection(Image image, bool transparent)
		{
			Bitmap bitmap = new Bitmap(image);
			Bitmap canvas = new Bitmap(image.Width, image.Height);
			Graphics graphics = Graphics.FromImage(canvas);
			Bitmap bitmap2 = new Bitmap(canvas.Width, canvas.Height, graphics);
			graphics.Dispose();
			canvas.Dispose();
			Graphics graphics2 = Graphics.FromImage(bitmap2);
			if (!transparent)
			{
				graphics2.Clear(Color.Black);
			}
			float width = (float)bitmap.Width;
			float height = (float)bitmap.Height;
			float left = (width - width * 3f / 4f) / 2f;
			graphics2.DrawImage(bitmap, new RectangleF(left, 0f, width * 3f / 4f, height * 3f / 4f), new RectangleF(0f, 0f, width, height), GraphicsUnit.Pixel);
			int row = Convert.ToInt32(height) - 1;
			while ((float)row > height * 3f / 4f)
			{
				for (int column = 0; column < Convert.ToInt32(width); column++)
				{
					Color color = Color.FromArgb(bitmap.GetPixel(column, row).ToArgb());
					int alpha = 170 - Convert.ToInt32((height - (float)row) * (170f / (height * 1f / 4f)));
					bitmap.SetPixel(column, row, Color.FromArgb(alpha, color));
				}
				row--;
			}
			PointF[] destPoints = new PointF[]
			{
				new PointF(left, height),
				new PointF(left + width * 3f / 4f, height),
				new PointF(left, height * 3f / 4f)
			};
			graphics2.DrawImage(bitmap, destPoints, new RectangleF(0f, height * 3f / 4f, width, height * 1f / 4f), GraphicsUnit.Pixel);
			graphics2.Dispose();
			bitmap.Dispose();
			return bitmap2;
		}

		public static Image AddBorder(Image image, int borderWidth, Color borderColor)
		{
			Bitmap bitmap = new Bitmap(image);
			Graphics graphics = Graphics.FromImage(image);
			Bitmap bitmap2 = new Bitmap(image.Width, image.Height, graphics);
			Bitmap bitmap3 = new Bitmap(image.Width, image.Height, graphics);
			graphics.Dispose();
			Graphics graphics2 = Graphics.FromImage(bitmap2);
			Graphics graphics3 = Graphics.FromImage(bitmap3);
			graphics2.Clear(Color.Black);
			float width = (float)bitmap.Width;
			float height = (float)bitmap.Height;
			graphics2.SmoothingMode = SmoothingMode.HighQuality;
			graphics2.InterpolationMode = InterpolationMode.HighQualityBilinear;
			graphics2.DrawImage(bitmap, new RectangleF(0f, 0f, width, height), new RectangleF(0f, 0f, width, height), GraphicsUnit.Pixel);
			graphics3.Clear(borderColor);
			graphics3.DrawImage(bitmap2, new RectangleF((float)borderWidth, (float)borderWidth, (float)(bitmap2.Width - 2 * borderWidth), (float)(bitmap2.Height - 2 * borderWidth)));
			graphics2.Dispose();
			graphics3.Dispose();
			bitmap.Dispose();
			bitmap2.Dispose();
			return bitmap3;
		}
	}
}
