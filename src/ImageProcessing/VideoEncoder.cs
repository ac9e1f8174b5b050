/*
 * Writes 24-bit bitmaps into an AVI file through the AVIFile calls on NativeMethods. The
 * constructor starts the library, opens the file and records the frame geometry. The first
 * AddFrame creates the raw stream and wraps it in a compressed stream, and every call then writes
 * one frame. Any failing step clears IsReady, which turns later calls into no-ops. Release must
 * come last.
 */
using ImageProcessing;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using Avi.Conversion;

namespace ImageProcessing
{
    public class VideoEncoder
    {
        /// <summary>
        /// Stays true until a native call fails or throws; every step checks it first, so one
        /// failure stops all later writes.
        /// </summary>
        public bool IsReady = true;

        public string LastError = StringDecoder.DecodeString("");

        private int aviFile;

        private IntPtr stream;

        private IntPtr compressedStream;

        private uint frameRate;

        private int frameIndex;

        private uint width;

        private uint height;

        /// <summary>
        /// Bytes per row of a 24-bit bitmap of the frame width, rounded up to a multiple of four:
        /// 80 pixels give 240 bytes, 30 pixels give 92.
        /// </summary>
        private uint stride;

        private uint streamType;

        private uint handler;

        private int result;

        public VideoEncoder(string fileName, uint handler, uint frameRate, int width, int height)
        {
            if (this.IsReady)
            {
                this.streamType = FrameTiming.GetCodec(StringDecoder.DecodeString("rŪɦͲ"));
                this.handler = handler;
                this.frameRate = frameRate;
                this.width = (uint)width;
                this.height = (uint)height;
                // This bitmap is locked only to read the stride GDI+ uses for this width, so the
                // buffer sizes below match what LockBits later returns in AddFrame.
                Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);

                BitmapData bitmapDatum = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, bitmap.PixelFormat);
                this.stride = (uint)bitmapDatum.Stride;
                bitmap.UnlockBits(bitmapDatum);
                bitmap.Dispose();
                // AVIFileInit comes before any other AVIFile call; Release ends with the matching
                // AVIFileExit.
                NativeMethods.AVIFileInit();
                this.result = NativeMethods.AVIFileOpenW(ref this.aviFile, fileName, (int)OpenMode.CreateWrite, 0);
                if (this.result != 0)
                {
                    Console.WriteLine(StringDecoder.DecodeString(""));
                    this.IsReady = false;
                }
            }
        }

        public void AddFrame(Bitmap bitmap)
        {
            if (this.IsReady)
            {
                // Frame index 0 means no stream exists yet, so both streams are built once, before
                // the first write.
                if (this.frameIndex == 0)
                {
                    this.CreateStream();
                    this.CreateCompressedStream();
                    if (!this.IsReady)
                    {
                        return;
                    }
                }
                // libgdiplus loses the flip of a bitmap that was drawn on unless its drawing surface is dropped first
                bitmap.SelectActiveFrame(FrameDimension.Page, 0);
                // Rotate180FlipX is a vertical flip, because a DIB with positive height stores its
                // rows bottom-up. It changes the caller's bitmap in place.
                bitmap.RotateFlip(RotateFlipType.Rotate180FlipX);
				// The lock uses the encoder's size rather than the bitmap's and converts to 24-bit
				// RGB, so the bitmap must be at least width by height.
				BitmapData bitmapDatum = bitmap.LockBits(new Rectangle(0, 0, (int)this.width, (int)this.height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
				try
				{
                // Writes one sample at frameIndex, sized as one full frame: 240 × 60 = 14400 bytes
                // for 80 by 60.
                this.result = NativeMethods.AVIStreamWrite(this.compressedStream, this.frameIndex, 1, bitmapDatum.Scan0, (int)(this.stride * this.height), 0, 0, 0);
				}
				catch (Exception)
				{
					this.LastError = StringDecoder.DecodeString("");
					this.IsReady = false;
				}

                if (this.result != 0)
                {
                    this.LastError = StringDecoder.DecodeString("");
                    this.IsReady = false;
                }
                bitmap.UnlockBits(bitmapDatum);
                this.frameIndex++;
            }
        }

        /// <summary>
        /// Streams are released before the file they belong to. Handles still at zero are skipped,
        /// so this also runs after a failed open or when no frame was written.
        /// </summary>
        public void Release()
        {
            if (this.stream != IntPtr.Zero)
                {
                NativeMethods.AVIStreamRelease(this.stream);
            }
            if (this.compressedStream != IntPtr.Zero)
            {
                NativeMethods.AVIStreamRelease(this.compressedStream);
            }
            if (this.aviFile != 0)
            {
                NativeMethods.AVIFileRelease(this.aviFile);
            }
            NativeMethods.AVIFileExit();
        }

        private void CreateStream()
        {
            EncoderConfig encoderConfig;
            if (!this.IsReady)
            {
                return;
            }

            encoderConfig = new EncoderConfig();

            // With dwScale 1 the rate dwRate / dwScale is simply frameRate frames per second.
            encoderConfig.fccType = this.streamType;

            encoderConfig.fccHandler = this.handler;

            encoderConfig.dwScale = 1;

            encoderConfig.dwRate = this.frameRate;

            // Room for one uncompressed frame, height times stride.
            encoderConfig.dwSuggestedBufferSize = this.height * this.stride;

            encoderConfig.dwQuality = uint.MaxValue;

            encoderConfig.rcFrameBottom = this.height;

            encoderConfig.rcFrameRight = this.width;

            try
            {
				this.result = NativeMethods.AVIFileCreateStream(this.aviFile, out this.stream, ref encoderConfig);
                if (this.result != 0)
                {
                    this.IsReady = false;
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine(string.Concat(StringDecoder.DecodeString(""), exception.ToString()));
                this.IsReady = false;
            }
        }

        private void CreateCompressedStream()
        {
            SessionParams sessionParams;
			BitmapInfoHeader bitmapInfoHeader;

            if (this.IsReady)
            {
                try
                {
                    sessionParams = new SessionParams();
					sessionParams.fccType = this.streamType;
					sessionParams.fccHandler = this.handler;
                    sessionParams.lpFormat = new IntPtr(0);
                    sessionParams.lpParms = new IntPtr(0);
					// Wraps the raw stream, so data written to compressedStream passes through the
					// handler's codec on its way to the file.
					this.result = NativeMethods.AVIMakeCompressedStream(out this.compressedStream, this.stream, ref sessionParams, 0);
                    if (this.result != 0)
                    {
                        this.IsReady = false;
                        return;
                    }

					// Describes the input as a bottom-up 24-bit DIB. 40 is the size of this
					// header, and the positive biHeight matches the flip in AddFrame.
					bitmapInfoHeader = new BitmapInfoHeader();
					bitmapInfoHeader.biSize = 40u;
					bitmapInfoHeader.biWidth = (int)this.width;
					bitmapInfoHeader.biHeight = (int)this.height;
					bitmapInfoHeader.biPlanes = 1;
					bitmapInfoHeader.biBitCount = 24;
					bitmapInfoHeader.biSizeImage = this.stride * this.height;
					this.result = NativeMethods.AVIStreamSetFormat(this.compressedStream, 0, ref bitmapInfoHeader, 40);
                    if (this.result != 0)
                    {
                        this.IsReady = false;
                    }
                }
                catch (Exception)
                {
                    this.IsReady = false;
                }
            }
        }
    }
}
