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
                Image result = this.firstImage;
                return result;
            }
            set
            {
                this.firstImage = (Bitmap)value;
            }
        }

        public Image SecondImage
        {
            get
            {
                Image result = this.secondImage;
                return result;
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
                int result = this.frameCount;
                return result;
            }
            set
            {
                this.frameCount = value;
                this.frames = new Image[this.frameCount];
            }
        }

        public Image GetFrame(int index)
        {
			Image frame;

			if (index > this.frames.GetUpperBound(0))
			{
				frame = (Image)this.firstImage.Clone();
			}
			else
			{
				frame = this.frames[index];
			}

            Image result = frame;
            return result;
        }

        public bool BlendFrames()
        {
            Bitmap bitmap = new Bitmap(this.firstImage);
            BitmapData bitmapDatum = this.firstImage.LockBits(new Rectangle(0, 0, this.firstImage.Width, this.firstImage.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            BitmapData bitmapDatum1 = this.secondImage.LockBits(new Rectangle(0, 0, this.secondImage.Width, this.secondImage.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            BitmapData bitmapDatum2 = bitmap.LockBits(new Rectangle(0, 0, this.firstImage.Width, this.firstImage.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            int width = 255;
            int num = (int)Math.Round((double)width / (double)this.frameCount);
            int stride = bitmapDatum.Stride;
            IntPtr intPtr;
            int blue1;
            int green1;
            int blue2;
            int green2;
            int red2;
            int red;
            int green;
            int blue;
            int padding = stride - this.firstImage.Width * 3;
            int frameIndex = 0;
            while (frameIndex < this.frameCount)
            {
                intPtr = bitmapDatum.Scan0;
                unsafe
                {
					byte* numPointer  = (byte*)(void*)intPtr;
                    intPtr = bitmapDatum1.Scan0;
                    byte* numPointer1 = (byte*)(void*)intPtr;
					intPtr = bitmapDatum2.Scan0;
                    byte* numPointer2 = (byte*)(void*)intPtr;
                    for (int k = 0; k < this.firstImage.Height; k++)
                    {
                        int num1 = 0;

                        while (num1 < this.firstImage.Width)
                        {
                            blue1 = *numPointer;
                            green1 = *(numPointer + 1);
                            int red1 = numPointer[2];
                            blue2 = *numPointer1;
                            green2 = numPointer1[1];
                            red2 = numPointer1[2];
                            red = (width * red1 + (255 - width) * red2) / 255;
                            green = (width * green1 + (255 - width) * green2) / 255;
                            blue = (width * blue1 + (255 - width) * blue2) / 255;
                            numPointer2[0] = (byte)blue;
                            numPointer2[1] = (byte)green;
                            numPointer2[2] = (byte)red;
                            numPointer = numPointer + 3;
                            numPointer1 = numPointer1 + 3;
                            numPointer2 = numPointer2 + 3;
                            num1++;
                        }

                        numPointer = numPointer + padding;
                        numPointer1 = numPointer1 + padding;
                        numPointer2 = numPointer2 + padding;
                    }
                }
                bitmap.UnlockBits(bitmapDatum2);
                this.frames[frameIndex] = (Image)bitmap.Clone();
                bitmapDatum2 = bitmap.LockBits(new Rectangle(0, 0, this.firstImage.Width, this.firstImage.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
                width = Math.Max(width - num, 0);
                if (frameIndex == this.frameCount - 2)
                {
                    width = 0;
                }
                frameIndex++;
            }
            this.secondImage.UnlockBits(bitmapDatum1);
            bitmap.UnlockBits(bitmapDatum2);
            this.firstImage.UnlockBits(bitmapDatum);
            bitmap.Dispose();
            return true;
        }

        private bool RenderVertical(bool reverse)
        {
			Bitmap bitmap = new Bitmap(this.firstImage.Width, this.firstImage.Height);
            Graphics graphic = Graphics.FromImage(bitmap);
            float height = (float)((double)this.firstImage.Height / (double)(this.frameCount - 1));
            graphic.Clear(Color.Transparent);
            for (float i = 0f; i < (float)(this.frameCount - 1); i = i + 1f)
            {

                if (!reverse)
                {
                    graphic.DrawImage(this.firstImage, new Rectangle(0, 0, this.firstImage.Width, this.firstImage.Height), 0, (int)(i * height), this.firstImage.Width, this.firstImage.Height, GraphicsUnit.Pixel);
                    graphic.DrawImage(this.secondImage, new Rectangle(0, (int)((float)this.secondImage.Height - i * height), this.secondImage.Width, this.secondImage.Height), 0f, 0f, (float)this.secondImage.Width, (float)this.secondImage.Height, GraphicsUnit.Pixel);
                }
                else
                {
                    graphic.DrawImage(this.secondImage, new Rectangle(0, 0, this.firstImage.Width, this.firstImage.Height), 0, (int)((float)this.firstImage.Height - i * height), this.firstImage.Width, this.firstImage.Height, GraphicsUnit.Pixel);
                    graphic.DrawImage(this.firstImage, new Rectangle(0, (int)(i * height), this.secondImage.Width, this.secondImage.Height), 0f, 0f, (float)this.secondImage.Width, (float)this.secondImage.Height, GraphicsUnit.Pixel);
                }
                this.frames[(int)i] = (Image)bitmap.Clone();
            }
            graphic.DrawImage(this.secondImage, new Rectangle(0, 0, this.firstImage.Width, this.firstImage.Height), 0, 0, this.firstImage.Width, this.firstImage.Height, GraphicsUnit.Pixel);
            this.frames[this.frameCount - 1] = (Image)bitmap.Clone();
            graphic.Dispose();
            bitmap.Dispose();
            return true;
        }

        private bool RenderHorizontal(bool reverse)
        {
            Bitmap bitmap = new Bitmap(this.firstImage.Width, this.firstImage.Height);
            Graphics graphic = Graphics.FromImage(bitmap);
            float width = (float)((double)this.firstImage.Width / (double)(this.frameCount - 1));
            graphic.Clear(Color.Transparent);
            for (int i = 0; i < this.frameCount - 1; i++)
            {
                if (!reverse)
                {
                    graphic.DrawImage(this.firstImage, new Rectangle(0, 0, this.firstImage.Width, this.firstImage.Height), (float)i * width, 0f, (float)this.firstImage.Width, (float)this.firstImage.Height, GraphicsUnit.Pixel);
                    graphic.DrawImage(this.secondImage, new Rectangle((int)((float)this.secondImage.Width - (float)i * width), 0, this.secondImage.Width, this.secondImage.Height), 0f, 0f, (float)this.secondImage.Width, (float)this.secondImage.Height, GraphicsUnit.Pixel);
                }
                else
                {
                    graphic.DrawImage(this.secondImage, new Rectangle(0, 0, this.firstImage.Width, this.firstImage.Height), (float)this.firstImage.Width - (float)i * width, 0f, (float)this.firstImage.Width, (float)this.firstImage.Height, GraphicsUnit.Pixel);
                    graphic.DrawImage(this.firstImage, new Rectangle((int)((float)i * width), 0, this.secondImage.Width, this.secondImage.Height), 0f, 0f, (float)this.secondImage.Width, (float)this.secondImage.Height, GraphicsUnit.Pixel);
                }
                this.frames[i] = (Image)bitmap.Clone();
            }
            graphic.DrawImage(this.secondImage, new Rectangle(0, 0, this.firstImage.Width, this.firstImage.Height), 0, 0, this.firstImage.Width, this.firstImage.Height, GraphicsUnit.Pixel);
            this.frames[this.frameCount - 1] = (Image)bitmap.Clone();
            graphic.Dispose();
            bitmap.Dispose();
            return true;
        }

        private bool RenderDiagonal(TransitionKind kind)
        {
            Bitmap bitmap = new Bitmap(this.firstImage.Width, this.firstImage.Height);
            Graphics graphic = Graphics.FromImage(bitmap);
            float width = (float)((double)this.firstImage.Width / (double)(this.frameCount - 1));
            float height = (float)((double)this.firstImage.Height / (double)(this.frameCount - 1));
            graphic.Clear(Color.Transparent);
            for (int i = 0; i < this.frameCount - 1; i++)
            {
                graphic.DrawImage(this.firstImage, new Rectangle(0, 0, this.firstImage.Width, this.firstImage.Height), 0f, 0f, (float)this.firstImage.Width, (float)this.firstImage.Height, GraphicsUnit.Pixel);
                switch (kind)
                {
                    case TransitionKind.SlideLeft:
                        {
                            graphic.DrawImage(this.secondImage, new Rectangle((int)((float)i * width - (float)this.secondImage.Width), (int)((float)this.secondImage.Height - (float)i * height), this.secondImage.Width, this.secondImage.Height), 0f, 0f, (float)this.secondImage.Width, (float)this.secondImage.Height, GraphicsUnit.Pixel);
                            break;
                        }
                    case TransitionKind.SlideRight:
                        {
                            graphic.DrawImage(this.secondImage, new Rectangle((int)((float)this.secondImage.Width - (float)i * width), (int)((float)this.secondImage.Height - (float)i * height), this.secondImage.Width, this.secondImage.Height), 0f, 0f, (float)this.secondImage.Width, (float)this.secondImage.Height, GraphicsUnit.Pixel);
                            break;
                        }
                    case TransitionKind.SlideUp:
                        {
                            graphic.DrawImage(this.secondImage, new Rectangle((int)((float)i * width - (float)this.secondImage.Width), (int)((float)i * height - (float)this.secondImage.Height), this.secondImage.Width, this.secondImage.Height), 0f, 0f, (float)this.secondImage.Width, (float)this.secondImage.Height, GraphicsUnit.Pixel);
                            break;
                        }
                    case TransitionKind.SlideDown:
                        {
                            graphic.DrawImage(this.secondImage, new Rectangle((int)((float)this.secondImage.Width - (float)i * width), (int)((float)i * height - (float)this.secondImage.Height), this.secondImage.Width, this.secondImage.Height), 0f, 0f, (float)this.secondImage.Width, (float)this.secondImage.Height, GraphicsUnit.Pixel);
                            break;
                        }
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
			bool result = true;
			return result;
        }
    }
}
