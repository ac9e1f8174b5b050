/*
 * Base for wrappers around one AVI stream, holding a file handle, a raw stream pointer and an
 * optional compressed stream pointer that derived classes fill in.
 */
using System;

namespace Avi.Conversion
{
    public abstract class CaptureSource
    {
        protected int aviFile;
        protected IntPtr aviStream;
        protected IntPtr compressedStream;
        protected bool isCompressed;

        public abstract void ExportStream(string path);

        internal int AviFile
        {
            get { return aviFile; }
        }

        internal virtual IntPtr AviStream
        {
            get { return aviStream; }
        }

        internal bool IsCompressed
        {
            get { return isCompressed; }
        }

        /// <summary>
        /// Releases the compressed stream only when isCompressed is set, then whatever AviStream
        /// returns, so an override of AviStream changes which pointer is released.
        /// </summary>
        public virtual void Close()
        {
            if (isCompressed)
            {
                NativeMethods.AVIStreamRelease(compressedStream);
            }
            NativeMethods.AVIStreamRelease(this.AviStream);
        }

        protected CaptureSource()
        {
        }
    }
}
