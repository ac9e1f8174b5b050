/*
 * Creates new images with GDI+ and leaves the input unchanged. CreateReflection draws the picture
 * shrunk to three quarters at the top centre, then a mirrored, fading copy of its bottom quarter
 * beneath it. AddBorder draws the picture onto black and insets it inside a frame of the border
 * colour.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace ImageEffects
{
	public static class Effects
	{
		public static Image CreateReflection(Image image, bool transparent)
		{
			Bitmap source = new Bitmap(image);
			Bitmap canvas = new Bitmap(image.Width, image.Height);
			Graphics graphics = Graphics.FromImage(canvas);
			Bitmap reflection = new Bitmap(canvas.Width, canvas.Height, graphics);
			graphics.Dispose();
			canvas.Dispose();
			Graphics reflectionGraphics = Graphics.FromImage(reflection);
			if (!transparent)
			{
				reflectionGraphics.Clear(Color.Black);
			}
			float width = source.Width;
			float height = source.Height;
			// Centres the three-quarter-width copy, so a 400-wide image gives a 300-wide copy
			// starting at x = 50.
			float left = (width - width * 3f / 4f) / 2f;
			reflectionGraphics.DrawImage(source, new RectangleF(left, 0f, width * 3f / 4f, height * 3f / 4f), new RectangleF(0f, 0f, width, height), GraphicsUnit.Pixel);
			// Fades the bottom quarter of the working copy, not the input. For height 100 the step
			// is 6.8 per row, so row 99 gets alpha 163 and row 76 gets alpha 7, and the loop stops
			// at row 75.
			int row = Convert.ToInt32(height) - 1;
			while (row > height * 3f / 4f)
			{
				for (int column = 0; column < Convert.ToInt32(width); column++)
				{
					Color color = Color.FromArgb(source.GetPixel(column, row).ToArgb());
					int alpha = 170 - Convert.ToInt32((height - row) * (170f / (height * 1f / 4f)));
					source.SetPixel(column, row, Color.FromArgb(alpha, color));
				}
				row--;
			}
			// Maps the strip's top edge to y = height and its bottom edge to y = 3h/4, which
			// mirrors it vertically so its strongest rows sit against the shrunken picture.
			PointF[] destPoints = new PointF[]
			{
				new PointF(left, height),
				new PointF(left + width * 3f / 4f, height),
				new PointF(left, height * 3f / 4f)
			};
			reflectionGraphics.DrawImage(source, destPoints, new RectangleF(0f, height * 3f / 4f, width, height * 1f / 4f), GraphicsUnit.Pixel);
			reflectionGraphics.Dispose();
			source.Dispose();
			return reflection;
		}

		public static Image AddBorder(Image image, int borderWidth, Color borderColor)
		{
			Bitmap source = new Bitmap(image);
			Graphics graphics = Graphics.FromImage(image);
			Bitmap inner = new Bitmap(image.Width, image.Height, graphics);
			Bitmap bordered = new Bitmap(image.Width, image.Height, graphics);
			graphics.Dispose();
			Graphics innerGraphics = Graphics.FromImage(inner);
			Graphics borderedGraphics = Graphics.FromImage(bordered);
			innerGraphics.Clear(Color.Black);
			float width = source.Width;
			float height = source.Height;
			innerGraphics.SmoothingMode = SmoothingMode.HighQuality;
			innerGraphics.InterpolationMode = InterpolationMode.HighQualityBilinear;
			innerGraphics.DrawImage(source, new RectangleF(0f, 0f, width, height), new RectangleF(0f, 0f, width, height), GraphicsUnit.Pixel);
			borderedGraphics.Clear(borderColor);
			// Scales the flattened picture into the area inset by borderWidth on every side, so a
			// 200x100 image with width 10 is drawn at 180x80 from (10,10).
			borderedGraphics.DrawImage(inner, new RectangleF(borderWidth, borderWidth, inner.Width - 2 * borderWidth, inner.Height - 2 * borderWidth));
			innerGraphics.Dispose();
			borderedGraphics.Dispose();
			source.Dispose();
			inner.Dispose();
			return bordered;
		}
	}
}
