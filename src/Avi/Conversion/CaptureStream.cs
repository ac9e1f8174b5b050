/*
 * Wraps one AVI stream handle. The constructor reads the stream's format into a cached ColorInfo,
 * which the three count properties read from, and it checks the header. ReadHeader and
 * ReadProperties query the stream again each time they are called. AllocateBuffer copies the
 * stream into unmanaged memory, and ExportStream saves the raw stream to a file.
 */
using System;
using System.Runtime.InteropServices;
using ImageProcessing;

namespace Avi.Conversion
{
    public class CaptureStream : CaptureSource
    {
        private NativeMethods.ColorInfo format = default(NativeMethods.ColorInfo);

        /// <summary>
        /// Returns the cached format's wBitsPerSample field as it stands.
        /// </summary>
        public int DeviceCount
        {
            get { return format.wBitsPerSample; }
        }

        public int BufferLength
        {
            get { return format.nSamplesPerSec; }
        }

        public int Channels
        {
            get { return format.nChannels; }
        }

        /// <summary>
        /// ReadHeader is called only for its check: it throws when AVIStreamInfo returns nonzero,
        /// so construction fails on a stream whose header cannot be read.
        /// </summary>
        public CaptureStream(int file, IntPtr stream)
        {
            aviFile = file;
            aviStream = stream;
            int size = Marshal.SizeOf(this.format);
            NativeMethods.AVIStreamReadFormat(stream, 0, ref this.format, ref size);
            ReadHeader(stream);
        }

        private EncoderConfig ReadHeader(IntPtr stream)
        {
            EncoderConfig info = default(EncoderConfig);
            int result = NativeMethods.AVIStreamInfo(stream, ref info, Marshal.SizeOf(info));
            if (result != 0)
            {
                throw new Exception(StringDecoder.DecodeString("") + result.ToString());
            }
            return info;
        }

        public EncoderConfig ReadHeader()
        {
            // Queries the compressed stream when one is active, otherwise the raw stream.
            if (!isCompressed)
            {
                return ReadHeader(aviStream);
            }
            return ReadHeader(compressedStream);
        }

        public NativeMethods.ColorInfo ReadProperties()
        {
            NativeMethods.ColorInfo properties = default(NativeMethods.ColorInfo);
            int size = Marshal.SizeOf(properties);
            NativeMethods.AVIStreamReadFormat(aviStream, 0, ref properties, ref size);
            return properties;
        }

        /// <summary>
        /// Fills all three ref arguments and returns unmanaged memory holding the stream's samples
        /// from the start; the caller owns it and must release it with Marshal.FreeHGlobal.
        /// </summary>
        public IntPtr AllocateBuffer(ref EncoderConfig header, ref NativeMethods.ColorInfo properties, ref int length)
        {
            header = ReadHeader();
            properties = ReadProperties();
            // Byte count is stream length in samples times the header's sample size, e.g. 1000
            // samples of 4 bytes give 4000; the header may come from the compressed stream while
            // the length and read use the raw one.
            length = (int)(NativeMethods.AVIStreamLength(aviStream.ToInt32()) * header.dwSampleSize);
            IntPtr buffer = Marshal.AllocHGlobal(length);
            int result = NativeMethods.AVIStreamRead(aviStream, 0, length, buffer, length, 0, 0);
            if (result != 0)
            {
                // Frees the buffer before throwing so a failed read doesn't leak it.
                Marshal.FreeHGlobal(buffer);
                throw new Exception(StringDecoder.DecodeString("") + result.ToString());
            }
            return buffer;
        }

        public override void ExportStream(string path)
        {
            // Only the stream type and handler codes are set and every other option is zeroed;
            // AVISaveV then writes this single raw stream to path.
            SessionParams options = new SessionParams();
            options.fccType = FrameTiming.GetCodec(StringDecoder.DecodeString("eŶɦͲ"));
            options.fccHandler = FrameTiming.GetCodec(StringDecoder.DecodeString("Głɗͅ"));
            options.dwKeyFrameEvery = 0u;
            options.dwQuality = 0u;
            options.dwFlags = 0u;
            options.dwBytesPerSecond = 0u;
            options.lpFormat = new IntPtr(0);
            options.cbFormat = 0u;
            options.lpParms = new IntPtr(0);
            options.cbParms = 0u;
            options.dwInterleaveEvery = 0u;
            NativeMethods.AVISaveV(path, 0, 0, 1, ref aviStream, ref options);
        }
    }
}
