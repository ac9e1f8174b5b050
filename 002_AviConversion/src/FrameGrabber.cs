using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace Avi.Conversion
{
    public class FrameGrabber
    {
        private int m_CreateFile;
        private IntPtr m_pavi;
        private IntPtr m_pStream;
        private uint frameRate;
        private int frameIndex;
        private uint biWidth;
        private uint biHeight;
        private uint stride;
        private uint fccType;
        private uint codec;
        private int hr;

        public bool isValid = true;
        public string lastError = "";

        public FrameGrabber(string filePath, uint codec, uint fps, int outputWidth, int outputHeight)
        {
            while (this.isValid)
            {
                this.fccType = FrameTiming.ToFourCC(Messages.Decode("rŪɦͲ"));
                this.codec = codec;
                this.frameRate = fps;
                this.biWidth = (uint)outputWidth;
                this.biHeight = (uint)outputHeight;
                Bitmap bm = new Bitmap(outputWidth, outputHeight, PixelFormat.Format24bppRgb);
                BitmapData bitmapData = bm.LockBits(new Rectangle(0, 0, outputWidth, outputHeight), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
                this.stride = (uint)bitmapData.Stride;
                bm.UnlockBits(bitmapData);
                AviNative.AVIFileInit();

                this.hr = AviNative.AVIFileOpenW(ref this.m_CreateFile, filePath, 4097, 0);
                if (this.hr != 0)
                {
                    Console.WriteLine(this.lastError);
                    this.isValid = false;
                }
                break;
            }
        }

        public void CopyRow(Bitmap bmp, bool mirroring)
        {
            while (this.isValid)
            {
                if (this.frameIndex == 0)
                {
                    this.setStreamInfo();
                    this.setStreamFormat();
                }
                bmp.RotateFlip(RotateFlipType.Rotate180FlipX);
                BitmapData data = bmp.LockBits(new Rectangle(0, 0, (int)biWidth, (int)biHeight), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
                try
                {
                    this.hr = AviNative.AVIStreamWrite(this.m_pStream, this.frameIndex, 1, data.Scan0, (int)(this.stride * this.biHeight), 0, 0, 0);
                }
                catch (Exception)
                {
                    this.lastError = "AVIStreamWrite失败";
                    this.isValid = false;
                }
                if (this.hr != 0)
                {
                    this.lastError = "AVIStreamWrite失败";
                    this.isValid = false;
                }
                bmp.UnlockBits(data);
                this.frameIndex++;

                return;
            }

            while (!mirroring)
            {
                Console.WriteLine("*************************");
                break;
            }
        }

        public void Close()
        {
            if (this.m_pavi.ToInt32() != 0)
            {
                AviNative.AVIStreamRelease(this.m_pavi);
            }
            if (this.m_pStream.ToInt32() != 0)
            {
                AviNative.AVIStreamRelease(this.m_pStream);
            }
            if (this.m_CreateFile != 0)
            {
                AviNative.AVIFileRelease(this.m_CreateFile);
            }
            AviNative.AVIFileExit();
        }

        private void setStreamInfo()
        {
            while (this.isValid)
            {
                try
                {
                    AviStreamInfo streamInfo = default(AviStreamInfo);
                    streamInfo.fccType = this.fccType;
                    streamInfo.fccHandler = this.codec;
                    streamInfo.dwScale = 1;
                    streamInfo.dwRate = this.frameRate;
                    streamInfo.dwSuggestedBufferSize = this.biHeight * this.stride;
                    streamInfo.dwQuality = 0xFFFFFFFF;
                    streamInfo.rcFrameBottom = this.biHeight;
                    streamInfo.rcFrameRight = this.biWidth;

                    this.hr = AviNative.AVIFileCreateStream(this.m_CreateFile, out this.m_pavi, ref streamInfo);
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
                    AviCompressOptions avicompressoptions = default(AviCompressOptions);
                    avicompressoptions.fccType = this.fccType;
                    avicompressoptions.fccHandler = this.codec;
                    avicompressoptions.lpFormat = new IntPtr(0);
                    avicompressoptions.lpParms = new IntPtr(0);

                    this.hr = AviNative.AVIMakeCompressedStream(out this.m_pStream, this.m_pavi, ref avicompressoptions, 0);
                    BitmapHeader bitmapinfoheader = default(BitmapHeader);
                    bitmapinfoheader.biSize = 40;
                    bitmapinfoheader.biWidth = (int)this.biWidth;
                    bitmapinfoheader.biHeight = (int)this.biHeight;
                    bitmapinfoheader.biPlanes = 1;
                    bitmapinfoheader.biBitCount = 24;
                    bitmapinfoheader.biSizeImage = this.stride * this.biHeight;

                    this.hr = AviNative.AVIStreamSetFormat(this.m_pStream, 0, ref bitmapinfoheader, 40);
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
