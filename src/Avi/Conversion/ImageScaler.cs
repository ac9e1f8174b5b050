/*
 * Resizes a bitmap to a target size by one of three methods: stretch, fit inside with the aspect
 * ratio kept, or fill and crop. Resize dispatches on the mode set by SetScaleMode. ScaleToFit
 * stores the source in the static sourceImage before FitRectangle computes the centred box from
 * it, so that order must hold. The static offsets and source image are shared by all instances.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace Avi.Conversion
{
    internal class ImageScaler
    {
        private static int offsetY;
        private static int offsetX;
        private static Image sourceImage;
        /// <summary>
        /// 0 stretches, and 1 and 2 both fit with ScaleToFit. Any other value returns the blank
        /// bitmap that Resize creates first, with nothing drawn on it.
        /// </summary>
        private int scaleMode;

        public void SetScaleMode(int type)
        {
            scaleMode = type;
        }

        public Bitmap Resize(Bitmap source, int imgWidth, int imgHeight)
        {
            // Mode 0 draws into this bitmap. Modes 1 and 2 dispose it and return a fresh one
            // instead.
            Bitmap bitmap = new Bitmap(imgWidth, imgHeight);
            try
            {
                if (scaleMode == 0)
                {
                    Graphics graphics = Graphics.FromImage(bitmap);
                    try
                    {
                        // Stretching ignores the aspect ratio, so 640x480 drawn into 320x280 is
                        // squeezed unevenly.
                        graphics.DrawImage(source, 0, 0, imgWidth, imgHeight);
                    }
                    finally
                    {
                        if (graphics != null)
                        {
                            graphics.Dispose();
                        }
                    }
                }
                if (scaleMode == 2)
                {
                    bitmap.Dispose();
                    bitmap = ScaleToFit(source, 0, imgWidth, imgHeight);
                }
                if (scaleMode == 1)
                {
                    bitmap.Dispose();
                    bool bestFit = true;
                    if (bestFit)
                    {
                        bitmap = ScaleToFit(source, 0, imgWidth, imgHeight);
                    }
                    else
                    {
                        bitmap = ScaleToFill(source, imgWidth, imgHeight, 1);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return bitmap;
        }

        /// <summary>
        /// Scales by the larger of the two ratios so the image covers the whole target, and the
        /// overflow is cut off. position picks the side that is kept. For vertical overflow, 1
        /// keeps the top and 2 the bottom; for horizontal overflow, 3 keeps the left and 4 the
        /// right; any other value centres.
        /// </summary>
        private static Bitmap ScaleToFill(Bitmap srcBitmap, int destWidth, int destHeight, int position)
        {
            int width = srcBitmap.Width;
            int height = srcBitmap.Height;
            int x = 0;
            int y = 0;
            int canvasWidth = 0;
            int canvasHeight = 0;
            float scale = 0f;
            float ratioX = 0f;
            float ratioY = 0f;
            ratioX = (float)destWidth / width;
            ratioY = (float)destHeight / height;
            // Example: 400x300 into 320x280 gives ratioX 0.8 and ratioY 0.933, so the scale is
            // 0.933 and the canvas 373x280. Then x = (int)((320 - 373.3) / 2) = -26, which crops
            // about 26 pixels on each side.
            if (ratioY < ratioX)
            {
                scale = ratioX;
                switch (position)
                {
                    case 1:
                        y = 0;
                        break;
                    case 2:
                        y = (int)(destHeight - height * scale);
                        break;
                    default:
                        y = (int)((destHeight - height * scale) / 2f);
                        break;
                }
            }
            else
            {
                scale = ratioY;
                switch (position)
                {
                    case 3:
                        x = 0;
                        break;
                    case 4:
                        x = (int)(destWidth - width * scale);
                        break;
                    default:
                        x = (int)((destWidth - width * scale) / 2f);
                        break;
                }
            }
            canvasWidth = (int)(width * scale);
            canvasHeight = (int)(height * scale);
            Bitmap bitmap = new Bitmap(destWidth, destHeight, PixelFormat.Format24bppRgb);
            try
            {
                bitmap.SetResolution(srcBitmap.HorizontalResolution, srcBitmap.VerticalResolution);
                Graphics graphics = Graphics.FromImage(bitmap);
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.DrawImage(srcBitmap, new Rectangle(x, y, canvasWidth, canvasHeight), new Rectangle(0, 0, width, height), GraphicsUnit.Pixel);
                graphics.Dispose();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return bitmap;
        }

        /// <summary>
        /// Shrinks bounds to the aspect ratio of sourceImage and centres the result. The test
        /// compares cross products instead of dividing.
        /// </summary>
        private static Rectangle FitRectangle(Rectangle bounds)
        {
            Rectangle rectangle = new Rectangle(bounds.Location, bounds.Size);
            try
            {
                if (rectangle.Height * sourceImage.Width > rectangle.Width * sourceImage.Height)
                {
                    // Example: bounds 320x280 with a 400x300 source give 280*400 = 112000 >
                    // 320*300 = 96000. The height becomes 320*300/400 = 240, and Y moves down
                    // (280-240)/2 = 20, giving 0,20 with size 320x240.
                    rectangle.Height = rectangle.Width * sourceImage.Height / sourceImage.Width;
                    rectangle.Y += (bounds.Height - rectangle.Height) / 2;
                }
                else
                {
                    // Otherwise the width shrinks instead and the box is centred sideways. Integer
                    // division truncates both the size and the offset.
                    rectangle.Width = rectangle.Height * sourceImage.Width / sourceImage.Height;
                    rectangle.X += (bounds.Width - rectangle.Width) / 2;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return rectangle;
        }

        private static Bitmap ScaleToFit(Bitmap bmp, int startX, int imgWidth, int imgHeight)
        {
            // The area outside the fitted box keeps whatever the new bitmap starts with, which
            // forms bars above and below or at the sides.
            Bitmap bitmap = new Bitmap(imgWidth, imgHeight, PixelFormat.Format24bppRgb);
            try
            {
                // libgdiplus gives a new bitmap no resolution (0), which SetResolution refuses
                if (bmp.HorizontalResolution > 0)
                    bitmap.SetResolution(bmp.HorizontalResolution, bmp.VerticalResolution);
                Graphics graphics = Graphics.FromImage(bitmap);
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                sourceImage = bmp;
                // offsetX and offsetY stay 0 because nothing in the class assigns them, so the fit
                // box starts at the top-left corner before centring.
                Rectangle rectangle = FitRectangle(new Rectangle(offsetX, offsetY, imgWidth, imgHeight));
                graphics.DrawImage(bmp, rectangle, new Rectangle(0, 0, bmp.Width, bmp.Height), GraphicsUnit.Pixel);
                graphics.Dispose();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return bitmap;
        }
    }
}
