/*
 * Wraps one video stream of an AVI file through Video for Windows calls and works in two modes.
 * For reading, the stream constructor takes rate, size and pixel format from the stream's header;
 * OpenFrames, repeated GetBitmap calls and CloseFrames then copy decoded frames into bitmaps. For
 * writing, the other constructors create a stream with CreateStream, may wrap it with Compress,
 * and describe the pixels with SetFormat; AddBitmap then accepts frames and targets the compressed
 * stream once isCompressed is set. aviFile, aviStream, compressedStream and isCompressed come from
 * the base class. Rows are flipped on the way in and out because the stream holds bottom-up DIB
 * rows.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using ImageProcessing;

namespace Avi.Conversion
{
    /// <summary>
    /// 映像ストリーム
    /// </summary>
    public class Frame : CaptureSource
    {
        private double rate;
        private int frameWidth;
        private int frameHeight;
        /// <summary>
        /// Bytes per DIB row, rounded up to a multiple of four. Every copy in this class moves
        /// exactly this many bytes per row.
        /// </summary>
        private int stride;
        private PixelFormat pixelFormat;
        /// <summary>
        /// Number of frames in the stream. AddBitmap writes at this position and then increments
        /// it, so it doubles as the next write index.
        /// </summary>
        private int frameCount;
        /// <summary>
        /// Decompressor handle from OpenFrames. GetBitmap needs it set, and CloseFrames resets it
        /// to zero.
        /// </summary>
        private IntPtr frameReader;

        /// <summary>
        /// フレームレート（コマ／秒）
        /// </summary>
        public double Rate
        {
            get { return rate; }
        }

        /// <summary>
        /// AVIファイルのストリームから生成する
        /// </summary>
        public Frame(int file, IntPtr stream)
        {
            aviFile = file;
            aviStream = stream;
            EncoderConfig info = new EncoderConfig();
            NativeMethods.AVIStreamInfo(stream, ref info, Marshal.SizeOf(info));
            // The cast to double comes before the division, so a scale of 1001 and a rate of 30000
            // give 29.97 rather than the integer quotient 29.
            rate = (double)info.dwRate / info.dwScale;
            BitmapInfoHeader header = new BitmapInfoHeader();
            int size = Marshal.SizeOf(header);
            // size starts at the header's 40 bytes, so only that much of the format is requested.
            NativeMethods.AVIStreamReadFormat(stream, 0, ref header, ref size);
            frameWidth = header.biWidth;
            frameHeight = header.biHeight;
            // Any bit depth other than 32 is treated as 24-bit.
            pixelFormat = header.biBitCount == 32 ? PixelFormat.Format32bppRgb : PixelFormat.Format24bppRgb;
            // Rows are padded to 32 bits. Width 101 at 24 bits gives (2424 + 31) / 32 * 4 = 304
            // bytes, one more than the 303 bytes of pixels.
            stride = (frameWidth * header.biBitCount + 31) / 32 * 4;
            frameCount = NativeMethods.AVIStreamLength(stream.ToInt32());
        }

        /// <summary>
        /// 新しいストリームを作成する（mode: 圧縮オプションを選ぶ）
        /// </summary>
        public Frame(int file, bool mode, double rate, int w, int h, int stride, PixelFormat p)
        {
            aviFile = file;
            this.rate = rate;
            frameWidth = w;
            frameHeight = h;
            this.stride = stride;
            pixelFormat = p;
            CreateStream();
            // When mode is true, the AVISaveOptions codec dialog fills options for the one stream.
            // The compressed stream is built from those options, and they are freed again.
            if (mode)
            {
                SessionParams options = new SessionParams();
                options.fccType = NativeMethods.StreamTypeVideo;
                NativeMethods.AVISaveOptions(IntPtr.Zero, 3, 1, ref aviStream, ref options);
                Compress(options);
                NativeMethods.AVISaveOptionsFree(1, ref options);
            }
            // SetFormat runs last so the header goes to the compressed stream whenever one was
            // made.
            SetFormat();
        }

        /// <summary>
        /// 最初のフレームから新しいストリームを作成する
        /// </summary>
        public Frame(int file, bool mode, double rate, Bitmap frame)
            : this(file, mode, rate, frame.Width, frame.Height, (frame.Width * 3 + 3) / 4 * 4, PixelFormat.Format24bppRgb)
        {
            AddBitmap(frame);
        }

        /// <summary>
        /// 圧縮オプションを指定して、最初のフレームから新しいストリームを作成する
        /// </summary>
        public Frame(int file, SessionParams mode, double rate, Bitmap frame)
            : this(file, false, rate, frame.Width, frame.Height, (frame.Width * 3 + 3) / 4 * 4, PixelFormat.Format24bppRgb)
        {
            Compress(mode);
            SetFormat();
            AddBitmap(frame);
        }

        private void CreateStream()
        {
            EncoderConfig info = new EncoderConfig();
            info.fccType = NativeMethods.StreamTypeVideo;
            info.fccHandler = FrameTiming.DefaultCodec;
            // Scale 1000 keeps the rate to thousandths, so 29.97 frames per second becomes 29970 /
            // 1000. Anything finer is cut off by the cast.
            info.dwScale = 1000;
            info.dwRate = (uint)(rate * 1000);
            // The suggested buffer holds exactly one frame, for example 960 * 240 = 230400 bytes
            // for 320x240 at 24 bits.
            info.dwSuggestedBufferSize = (uint)(stride * frameHeight);
            info.dwQuality = uint.MaxValue;
            info.rcFrameRight = (uint)frameWidth;
            info.rcFrameBottom = (uint)frameHeight;
            int result = NativeMethods.AVIFileCreateStream(aviFile, out aviStream, ref info);
            if (result != 0)
                throw new Exception("ストリームを生成できませんでした．" + result.ToString());
        }

        private void Compress(SessionParams options)
        {
            int result = NativeMethods.AVIMakeCompressedStream(out compressedStream, aviStream, ref options, 0);
            if (result != 0)
                throw new Exception("ストリームを生成できませんでした．" + result.ToString());
            // From here on, SetFormat and AddBitmap use compressedStream instead of aviStream.
            isCompressed = true;
        }

        private void SetFormat()
        {
            BitmapInfoHeader header = new BitmapInfoHeader();
            // 40 is the size of BitmapInfoHeader, given both in biSize and as the length argument.
            header.biSize = 40u;
            header.biWidth = frameWidth;
            header.biHeight = frameHeight;
            header.biPlanes = 1;
            header.biBitCount = (short)Image.GetPixelFormatSize(pixelFormat);
            header.biSizeImage = (uint)(stride * frameHeight);
            int result = NativeMethods.AVIStreamSetFormat(isCompressed ? compressedStream : aviStream, 0, ref header, 40);
            if (result != 0)
                throw new Exception("ストリームを生成できませんでした．" + result.ToString());
        }

        /// <summary>
        /// フレームを一つ追加する（DIBは下の行から）
        /// </summary>
        public void AddBitmap(Bitmap frame)
        {
            // Only the frameWidth x frameHeight area is locked, in the stream's pixel format, so
            // the bitmap must be at least that large.
            BitmapData data = frame.LockBits(new Rectangle(0, 0, frameWidth, frameHeight), ImageLockMode.ReadOnly, pixelFormat);
            byte[] bits = new byte[stride * frameHeight];
            // Row y of the top-down bitmap lands in row frameHeight-1-y of the buffer: with a
            // height of 240, row 0 goes to offset 239 * stride.
            for (int y = 0; y < frameHeight; y++)
                Marshal.Copy(new IntPtr(data.Scan0.ToInt64() + (long)y * data.Stride), bits, (frameHeight - 1 - y) * stride, stride);
            frame.UnlockBits(data);
            // The buffer is pinned only for the native write so its address cannot move, and it is
            // released right after.
            GCHandle pinned = GCHandle.Alloc(bits, GCHandleType.Pinned);
            int result = NativeMethods.AVIStreamWrite(isCompressed ? compressedStream : aviStream, frameCount, 1, pinned.AddrOfPinnedObject(), bits.Length, 0, 0, 0);
            pinned.Free();
            if (result != 0)
                throw new Exception("フレームを書けませんでした．" + result.ToString());
            // The count grows only after a successful write, because a failure throws first.
            frameCount++;
        }

        /// <summary>
        /// フレームの取り出しを準備する
        /// </summary>
        public void OpenFrames()
        {
            // A null format lets the library choose the output format. GetBitmap cannot work until
            // this succeeds.
            frameReader = NativeMethods.AVIStreamGetFrameOpen(aviStream, IntPtr.Zero);
            if (frameReader == IntPtr.Zero)
                throw new Exception("フレームを取り出せません．");
        }

        /// <summary>
        /// position番目のフレームを取り出す
        /// </summary>
        public Bitmap GetBitmap(int position)
        {
            IntPtr dib = NativeMethods.AVIStreamGetFrame(frameReader, position);
            if (dib == IntPtr.Zero)
                throw new Exception("フレームを取り出せません．" + position.ToString());
            // The returned block begins with a BitmapInfoHeader, and the pixels follow biSize
            // bytes in, which is where the copy starts.
            BitmapInfoHeader header = (BitmapInfoHeader)Marshal.PtrToStructure(dib, typeof(BitmapInfoHeader));
            Bitmap bitmap = new Bitmap(header.biWidth, header.biHeight, pixelFormat);
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, header.biWidth, header.biHeight), ImageLockMode.WriteOnly, pixelFormat);
            byte[] bits = new byte[stride * header.biHeight];
            Marshal.Copy(new IntPtr(dib.ToInt64() + header.biSize), bits, 0, bits.Length);
            // Rows are turned back from bottom-up to top-down while copying, the reverse of
            // AddBitmap.
            for (int y = 0; y < header.biHeight; y++)
                Marshal.Copy(bits, (header.biHeight - 1 - y) * stride, new IntPtr(data.Scan0.ToInt64() + (long)y * data.Stride), stride);
            bitmap.UnlockBits(data);
            return bitmap;
        }

        /// <summary>
        /// フレームの取り出しを終える
        /// </summary>
        public void CloseFrames()
        {
            NativeMethods.AVIStreamGetFrameClose(frameReader);
            frameReader = IntPtr.Zero;
        }

        /// <summary>
        /// ストリームを非圧縮のままファイルに保存する
        /// </summary>
        public override void ExportStream(string path)
        {
            SessionParams options = new SessionParams();
            options.fccType = NativeMethods.StreamTypeVideo;
            options.fccHandler = FrameTiming.DefaultCodec;
            // aviStream is saved, never compressedStream, as one stream with
            // FrameTiming.DefaultCodec as the handler.
            NativeMethods.AVISaveV(path, 0, 0, 1, ref aviStream, ref options);
        }
    }
}
