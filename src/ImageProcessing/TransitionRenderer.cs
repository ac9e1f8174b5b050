/*
 * Produces a sequence of frames that carries one image into another, either as a cross-fade or as
 * a wipe or slide in a chosen direction. Callers set FirstImage and SecondImage, then set
 * FrameCount, which allocates the frame array. They then fill the array with BlendFrames or Render
 * and read the results with GetFrame. Every output frame has the first image's size and is a
 * separate clone of one working bitmap, which the rendering method disposes before returning.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace ImageProcessing
{
    internal class TransitionRenderer
    {
        private Bitmap firstImage;

        private Bitmap secondImage;

        private Image[] frames;

        private int frameCount;

        public Image FirstImage
        {
            get
            {
                return this.firstImage;
            }
            set
            {
                // Because of the cast, assigning any Image that is not a Bitmap throws
                // InvalidCastException here.
                this.firstImage = (Bitmap)value;
            }
        }

        public Image SecondImage
        {
            get
            {
                return this.secondImage;
            }
            set
            {
                this.secondImage = (Bitmap)value;
            }
        }

        public int FrameCount
        {
            get
            {
                return this.frameCount;
            }
            set
            {
                this.frameCount = value;
                // Setting the count replaces the frame array with empty slots and discards any
                // frames rendered before, so it must come before BlendFrames or Render.
                this.frames = new Image[this.frameCount];
            }
        }

        public Image GetFrame(int index)
        {
			Image frame;

			// An index past the last slot returns a fresh clone of the first image rather than
			// throwing; an in-range slot that was never rendered returns null.
			if (index > this.frames.GetUpperBound(0))
			{
				frame = (Image)this.firstImage.Clone();
			}
			else
			{
				frame = this.frames[index];
			}

            return frame;
        }

        public bool BlendFrames()
        {
            Bitmap bitmap = new Bitmap(this.firstImage);
            BitmapData firstData = this.firstImage.LockBits(new Rectangle(0, 0, this.firstImage.Width, this.firstImage.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            BitmapData secondData = this.secondImage.LockBits(new Rectangle(0, 0, this.secondImage.Width, this.secondImage.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            BitmapData blendData = bitmap.LockBits(new Rectangle(0, 0, this.firstImage.Width, this.firstImage.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            int weight = 255;
            // The weight falls from 255 by this step on each frame. With 10 frames, 255/10 is
            // 25.5, which Math.Round takes to 26, giving weights 255, 229, 203 and so on down to
            // 47 for frame 8.
            int step = (int)Math.Round((double)weight / this.frameCount);
            int stride = firstData.Stride;
            int blue1;
            int green1;
            int blue2;
            int green2;
            int red2;
            int red;
            int green;
            int blue;
            // These are the bytes left at the end of each row after the pixel data: a 10-pixel row
            // holds 30 bytes and, with a stride of 32, skips 2. The first image's stride serves
            // all three bitmaps, so the second image must match the first image's size for the
            // pointers to stay on the same pixel.
            int padding = stride - this.firstImage.Width * 3;
            int frameIndex = 0;
            while (frameIndex < this.frameCount)
            {
                unsafe
                {
					// The pointers restart at the top of each bitmap for every frame, so each
					// frame is blended afresh from the two unchanged sources.
					byte* firstPixel = (byte*)firstData.Scan0;
                    byte* secondPixel = (byte*)secondData.Scan0;
                    byte* blendPixel = (byte*)blendData.Scan0;
                    for (int row = 0; row < this.firstImage.Height; row++)
                    {
                        int column = 0;

                        while (column < this.firstImage.Width)
                        {
                            blue1 = *firstPixel;
                            green1 = *(firstPixel + 1);
                            int red1 = firstPixel[2];
                            blue2 = *secondPixel;
                            green2 = secondPixel[1];
                            red2 = secondPixel[2];
                            // This is a weighted average per channel: weight 255 gives the first
                            // image and weight 0 gives the second. Weight 128 with reds 200 and 0
                            // gives 128*200/255 = 100 after integer division.
                            red = (weight * red1 + (255 - weight) * red2) / 255;
                            green = (weight * green1 + (255 - weight) * green2) / 255;
                            blue = (weight * blue1 + (255 - weight) * blue2) / 255;
                            blendPixel[0] = (byte)blue;
                            blendPixel[1] = (byte)green;
                            blendPixel[2] = (byte)red;
                            firstPixel = firstPixel + 3;
                            secondPixel = secondPixel + 3;
                            blendPixel = blendPixel + 3;
                            column++;
                        }

                        firstPixel = firstPixel + padding;
                        secondPixel = secondPixel + padding;
                        blendPixel = blendPixel + padding;
                    }
                }
                // The working bitmap is unlocked so the clone sees the pixels just written, then
                // locked again for the next frame; that last lock is released after the loop.
                bitmap.UnlockBits(blendData);
                this.frames[frameIndex] = (Image)bitmap.Clone();
                blendData = bitmap.LockBits(new Rectangle(0, 0, this.firstImage.Width, this.firstImage.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
                weight = Math.Max(weight - step, 0);
                // Forcing zero for the last pass makes the final frame exactly the second image
                // even when the rounded step does not divide 255 evenly; in the 10-frame example,
                // frame 9 uses 0 instead of 21.
                if (frameIndex == this.frameCount - 2)
                {
                    weight = 0;
                }
                frameIndex++;
            }
            this.secondImage.UnlockBits(secondData);
            bitmap.UnlockBits(blendData);
            this.firstImage.UnlockBits(firstData);
            // Only the working bitmap is disposed; the frame array keeps its own clones.
            bitmap.Dispose();
            return true;
        }

        /// <summary>
        /// This is a vertical wipe in bands of image height divided by FrameCount - 1. Without
        /// reverse, the first image's source starts i bands down, so it shifts up, while the second
        /// image sits i bands above the bottom edge and rises into view. With reverse, the second
        /// image's lower part appears at the top while the first image is drawn i bands down. With
        /// height 100 and 5 frames, frame 2 puts the moving edge at 50.
        /// </summary>
        private bool RenderVertical(bool reverse)
        {
			Bitmap bitmap = new Bitmap(this.firstImage.Width, this.firstImage.Height);
            Graphics graphic = Graphics.FromImage(bitmap);
            float height = (float)((double)this.firstImage.Height / (this.frameCount - 1));
            graphic.Clear(Color.Transparent);
            // The float counter doubles as the frame index and fills every slot but the last. With
            // FrameCount 1 the band size is a division by zero that gives infinity, the loop does
            // not run, and only the final frame is set.
            for (float i = 0f; i < this.frameCount - 1; i = i + 1f)
            {

                if (!reverse)
                {
                    graphic.DrawImage(this.firstImage, new Rectangle(0, 0, this.firstImage.Width, this.firstImage.Height), 0, (int)(i * height), this.firstImage.Width, this.firstImage.Height, GraphicsUnit.Pixel);
                    graphic.DrawImage(this.secondImage, new Rectangle(0, (int)(this.secondImage.Height - i * height), this.secondImage.Width, this.secondImage.Height), 0f, 0f, this.secondImage.Width, this.secondImage.Height, GraphicsUnit.Pixel);
                }
                else
                {
                    graphic.DrawImage(this.secondImage, new Rectangle(0, 0, this.firstImage.Width, this.firstImage.Height), 0, (int)(this.firstImage.Height - i * height), this.firstImage.Width, this.firstImage.Height, GraphicsUnit.Pixel);
                    graphic.DrawImage(this.firstImage, new Rectangle(0, (int)(i * height), this.secondImage.Width, this.secondImage.Height), 0f, 0f, this.secondImage.Width, this.secondImage.Height, GraphicsUnit.Pixel);
                }
                this.frames[(int)i] = (Image)bitmap.Clone();
            }
            // The last slot always holds the second image drawn at full size, so every sequence
            // ends on it whatever the band rounding.
            graphic.DrawImage(this.secondImage, new Rectangle(0, 0, this.firstImage.Width, this.firstImage.Height), 0, 0, this.firstImage.Width, this.firstImage.Height, GraphicsUnit.Pixel);
            this.frames[this.frameCount - 1] = (Image)bitmap.Clone();
            graphic.Dispose();
            bitmap.Dispose();
            return true;
        }

        /// <summary>
        /// This follows the vertical scheme along the x axis. Without reverse, the first image
        /// slides left as the second enters from the right edge. With reverse, the first image is
        /// drawn i bands to the right while the second image's right part fills in from the left.
        /// </summary>
        private bool RenderHorizontal(bool reverse)
        {
            Bitmap bitmap = new Bitmap(this.firstImage.Width, this.firstImage.Height);
            Graphics graphic = Graphics.FromImage(bitmap);
            float width = (float)((double)this.firstImage.Width / (this.frameCount - 1));
            graphic.Clear(Color.Transparent);
            for (int i = 0; i < this.frameCount - 1; i++)
            {
                if (!reverse)
                {
                    graphic.DrawImage(this.firstImage, new Rectangle(0, 0, this.firstImage.Width, this.firstImage.Height), i * width, 0f, this.firstImage.Width, this.firstImage.Height, GraphicsUnit.Pixel);
                    graphic.DrawImage(this.secondImage, new Rectangle((int)(this.secondImage.Width - i * width), 0, this.secondImage.Width, this.secondImage.Height), 0f, 0f, this.secondImage.Width, this.secondImage.Height, GraphicsUnit.Pixel);
                }
                else
                {
                    graphic.DrawImage(this.secondImage, new Rectangle(0, 0, this.firstImage.Width, this.firstImage.Height), this.firstImage.Width - i * width, 0f, this.firstImage.Width, this.firstImage.Height, GraphicsUnit.Pixel);
                    graphic.DrawImage(this.firstImage, new Rectangle((int)(i * width), 0, this.secondImage.Width, this.secondImage.Height), 0f, 0f, this.secondImage.Width, this.secondImage.Height, GraphicsUnit.Pixel);
                }
                this.frames[i] = (Image)bitmap.Clone();
            }
            graphic.DrawImage(this.secondImage, new Rectangle(0, 0, this.firstImage.Width, this.firstImage.Height), 0, 0, this.firstImage.Width, this.firstImage.Height, GraphicsUnit.Pixel);
            this.frames[this.frameCount - 1] = (Image)bitmap.Clone();
            graphic.Dispose();
            bitmap.Dispose();
            return true;
        }

        /// <summary>
        /// Each frame redraws the first image whole, then moves the second image one band of width
        /// and height per frame toward the top-left corner. SlideLeft and SlideUp start it a full
        /// width to the left; SlideRight and SlideDown start it a full width to the right.
        /// SlideLeft and SlideRight start it a full height below; SlideUp and SlideDown start it a
        /// full height above. With a 200 by 100 image and 5 frames, SlideLeft frame 1 sits at
        /// (-150, 75).
        /// </summary>
        private bool RenderDiagonal(TransitionKind kind)
        {
            Bitmap bitmap = new Bitmap(this.firstImage.Width, this.firstImage.Height);
            Graphics graphic = Graphics.FromImage(bitmap);
            float width = (float)((double)this.firstImage.Width / (this.frameCount - 1));
            float height = (float)((double)this.firstImage.Height / (this.frameCount - 1));
            graphic.Clear(Color.Transparent);
            for (int i = 0; i < this.frameCount - 1; i++)
            {
                graphic.DrawImage(this.firstImage, new Rectangle(0, 0, this.firstImage.Width, this.firstImage.Height), 0f, 0f, this.firstImage.Width, this.firstImage.Height, GraphicsUnit.Pixel);
                switch (kind)
                {
                    case TransitionKind.SlideLeft:
                        {
                            graphic.DrawImage(this.secondImage, new Rectangle((int)(i * width - this.secondImage.Width), (int)(this.secondImage.Height - i * height), this.secondImage.Width, this.secondImage.Height), 0f, 0f, this.secondImage.Width, this.secondImage.Height, GraphicsUnit.Pixel);
                            break;
                        }
                    case TransitionKind.SlideRight:
                        {
                            graphic.DrawImage(this.secondImage, new Rectangle((int)(this.secondImage.Width - i * width), (int)(this.secondImage.Height - i * height), this.secondImage.Width, this.secondImage.Height), 0f, 0f, this.secondImage.Width, this.secondImage.Height, GraphicsUnit.Pixel);
                            break;
                        }
                    case TransitionKind.SlideUp:
                        {
                            graphic.DrawImage(this.secondImage, new Rectangle((int)(i * width - this.secondImage.Width), (int)(i * height - this.secondImage.Height), this.secondImage.Width, this.secondImage.Height), 0f, 0f, this.secondImage.Width, this.secondImage.Height, GraphicsUnit.Pixel);
                            break;
                        }
                    case TransitionKind.SlideDown:
                        {
                            graphic.DrawImage(this.secondImage, new Rectangle((int)(this.secondImage.Width - i * width), (int)(i * height - this.secondImage.Height), this.secondImage.Width, this.secondImage.Height), 0f, 0f, this.secondImage.Width, this.secondImage.Height, GraphicsUnit.Pixel);
                            break;
                        }
                    // Any other kind leaves only the first image on every looped frame.
                    default:
                        {
                            break;
                        }
                }
                this.frames[i] = (Image)bitmap.Clone();
            }
            graphic.DrawImage(this.secondImage, new Rectangle(0, 0, this.firstImage.Width, this.firstImage.Height), 0, 0, this.firstImage.Width, this.firstImage.Height, GraphicsUnit.Pixel);
            this.frames[this.frameCount - 1] = (Image)bitmap.Clone();
            graphic.Dispose();
            bitmap.Dispose();
            return true;
        }

        /// <summary>
        /// Dispatches each kind to its renderer, and the reverse flag is true only for VerticalUp
        /// and HorizontalLeft. Kinds without a case leave the frame array as it was, and the method
        /// returns true in every case.
        /// </summary>
        public bool Render(TransitionKind kind)
        {
			switch (kind)
			{
				case TransitionKind.VerticalUp:
					{
						RenderVertical(true);
						break;
					}
				case TransitionKind.SlideLeft:
				case TransitionKind.SlideRight:
				case TransitionKind.SlideUp:
				case TransitionKind.SlideDown:
					{
						RenderDiagonal(kind);
						break;
					}
				case TransitionKind.HorizontalLeft:
					{
						RenderHorizontal(true);
						break;
					}
				case TransitionKind.HorizontalRight:
					{
						RenderHorizontal(false);
						break;
					}
				case TransitionKind.VerticalDown:
					{
						RenderVertical(false);
						break;
					}
				default:
					{
						break;
					}
			}
			return true;
        }
    }
}
