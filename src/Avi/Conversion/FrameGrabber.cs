/*
 * Writes bitmaps into a new AVI file through a compressed Video for Windows stream. The
 * constructor opens the file, and the first AddFrame creates the stream and sets its format. Every
 * AddFrame writes one flipped frame at frameIndex, and Close releases everything. Any failure
 * clears isValid and may set lastError; from then on AddFrame writes nothing. Each while loop on
 * isValid ends in break or return, so it runs at most once and acts as an if that can be left
 * early.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using ImageProcessing;

namespace Avi.Conversion
{
    public class FrameGrabber
    {
        private int m_pFile;
        private IntPtr m_pavi;
        /// <summary>
        /// Compressed stream built over m_pavi. Every frame is written here.
        /// </summary>
        private IntPtr m_pStream;
        private uint frameRate;
        /// <summary>
        /// Next write position. While it is 0, the next AddFrame first sets up the stream.
        /// </summary>
        private int frameIndex;
        private uint biWidth;
        private uint biHeight;
        /// <summary>
        /// Bytes per row as GDI+ lays out a 24-bit bitmap of the output size, for example 304 for a
        /// width of 101.
        /// </summary>
        private uint stride;
        private uint fccType;
        private uint codec;
        /// <summary>
        /// Result of the last native call; 0 means success.
        /// </summary>
        private int hr;

        public bool isValid = true;
        public string lastError = "";

        public FrameGrabber(string filePath, uint codec, uint fps, int outputWidth, int outputHeight)
        {
            while (this.isValid)
            {
                this.fccType = FrameTiming.GetCodec(StringDecoder.DecodeString("rŪɦͲ"));
                this.codec = codec;
                this.frameRate = fps;
                this.biWidth = (uint)outputWidth;
                this.biHeight = (uint)outputHeight;
                // A throwaway bitmap is locked only to learn the stride GDI+ uses, so that stride
                // matches the rows AddFrame later hands to the stream.
                Bitmap bm = new Bitmap(outputWidth, outputHeight, PixelFormat.Format24bppRgb);
                BitmapData bitmapData = bm.LockBits(new Rectangle(0, 0, outputWidth, outputHeight), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
                this.stride = (uint)bitmapData.Stride;
                bm.UnlockBits(bitmapData);
                bm.Dispose();
                // Initialises the AVI library. Close pairs this with AVIFileExit.
                NativeMethods.AVIFileInit();

                // CreateWrite is Create | Write (4096 + 1), so the file is created for writing.
                this.hr = NativeMethods.AVIFileOpenW(ref this.m_pFile, filePath, (int)OpenMode.CreateWrite, 0);
                if (this.hr != 0)
                {
                    this.lastError = "AVIFileOpenW失败";
                    Console.WriteLine(this.lastError);
                    this.isValid = false;
                }
                break;
            }
        }

        public void AddFrame(Bitmap bmp, bool quiet)
        {
            while (this.isValid)
            {
                if (this.frameIndex == 0)
                {
                    // Stream creation waits for the first frame. If either step fails, break skips
                    // the write and falls through to the message below.
                    this.setStreamInfo();
                    this.setStreamFormat();
                    if (!this.isValid)
                    {
                        break;
                    }
                }
                // libgdiplus loses the flip of a bitmap that was drawn on unless its drawing surface is dropped first
                bmp.SelectActiveFrame(FrameDimension.Page, 0);
                // Rotate180FlipX is a vertical flip. It turns the top-down bitmap into the
                // bottom-up row order of the stream format, and the caller's bitmap stays flipped
                // afterwards.
                bmp.RotateFlip(RotateFlipType.Rotate180FlipX);
                // The lock covers biWidth x biHeight, so the bitmap must be at least the output
                // size.
                BitmapData data = bmp.LockBits(new Rectangle(0, 0, (int)biWidth, (int)biHeight), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
                try
                {
                    // stride * biHeight bytes are written straight from the locked pixels, for
                    // example 960 * 240 = 230400 for 320x240.
                    this.hr = NativeMethods.AVIStreamWrite(this.m_pStream, this.frameIndex, 1, data.Scan0, (int)(this.stride * this.biHeight), 0, 0, 0);
                }
                catch (Exception)
                {
                    this.lastError = "AVIStreamWrite失败";
                    this.isValid = false;
                }
                // A nonzero result marks the writer invalid, so later frames are skipped.
                if (this.hr != 0)
                {
                    this.lastError = "AVIStreamWrite失败";
                    this.isValid = false;
                }
                bmp.UnlockBits(data);
                this.frameIndex++;

                return;
            }

            // Reached only when the writer is invalid. Unless quiet is set, one line of stars is
            // printed.
            while (!quiet)
            {
                Console.WriteLine("*************************");
                break;
            }
        }

        public void Close()
        {
            // Each handle is released only if it was obtained, so Close also works when setup
            // never ran or stopped halfway.
            if (this.m_pavi.ToInt32() != 0)
            {
                NativeMethods.AVIStreamRelease(this.m_pavi);
            }
            if (this.m_pStream.ToInt32() != 0)
            {
                NativeMethods.AVIStreamRelease(this.m_pStream);
            }
            if (this.m_pFile != 0)
            {
                NativeMethods.AVIFileRelease(this.m_pFile);
            }
            NativeMethods.AVIFileExit();
        }

        private void setStreamInfo()
        {
            while (this.isValid)
            {
                try
                {
                    EncoderConfig streamInfo = default(EncoderConfig);
                    streamInfo.fccType = this.fccType;
                    streamInfo.fccHandler = this.codec;
                    // Scale 1 makes the rate whole frames per second, so 24 fps becomes 24 / 1.
                    streamInfo.dwScale = 1;
                    streamInfo.dwRate = this.frameRate;
                    // The suggested buffer is one frame's worth of bytes.
                    streamInfo.dwSuggestedBufferSize = this.biHeight * this.stride;
                    streamInfo.dwQuality = uint.MaxValue;
                    streamInfo.rcFrameBottom = this.biHeight;
                    streamInfo.rcFrameRight = this.biWidth;

                    this.hr = NativeMethods.AVIFileCreateStream(this.m_pFile, out this.m_pavi, ref streamInfo);
                    if (this.hr != 0)
                    {
                        this.isValid = false;
                    }
                }
                catch (Exception cse)
                {
                    System.Console.WriteLine("AVIFileCreateStream异常:" + cse.ToString());
                    this.isValid = false;
                }

                break;
            }
        }

        private void setStreamFormat()
        {
            while (this.isValid)
            {
                try
                {
                    SessionParams avicompressoptions = default(SessionParams);
                    avicompressoptions.fccType = this.fccType;
                    avicompressoptions.fccHandler = this.codec;
                    avicompressoptions.lpFormat = new IntPtr(0);
                    avicompressoptions.lpParms = new IntPtr(0);

                    this.hr = NativeMethods.AVIMakeCompressedStream(out this.m_pStream, this.m_pavi, ref avicompressoptions, 0);
                    if (this.hr != 0)
                    {
                        this.isValid = false;
                        break;
                    }
                    // The header goes on the compressed stream and must be set before the first
                    // write. biSizeImage uses the GDI+ stride, for example 960 * 240 for 320x240.
                    BitmapInfoHeader bitmapinfoheader = default(BitmapInfoHeader);
                    bitmapinfoheader.biSize = 40;
                    bitmapinfoheader.biWidth = (int)this.biWidth;
                    bitmapinfoheader.biHeight = (int)this.biHeight;
                    bitmapinfoheader.biPlanes = 1;
                    bitmapinfoheader.biBitCount = 24;
                    bitmapinfoheader.biSizeImage = this.stride * this.biHeight;

                    this.hr = NativeMethods.AVIStreamSetFormat(this.m_pStream, 0, ref bitmapinfoheader, 40);
                    if (this.hr != 0)
                    {
                        this.isValid = false;
                    }
                }
                catch (Exception)
                {
                    this.isValid = false;
                }
                break;
            }

        }
    }
}
