using System;

namespace Avi.Conversion
{
    public abstract class CaptureSource
    {
        protected int width;
        protected IntPtr bufferPointer;
        protected IntPtr alternateBufferPointer;
        protected bool isOpen;

        public abstract void ExportStream(string path);

        internal int Width
        {
            get { return width; }
        }

        internal virtual IntPtr Buffer
        {
            get { return bufferPointer; }
        }

        internal bool IsOpen
        {
            get { return isOpen; }
        }

        public virtual void Close()
        {
            if (isOpen)
            {
                NativeMethods.AVIStreamRelease(alternateBufferPointer);
            }
            NativeMethods.AVIStreamRelease(this.Buffer);
        }

        protected CaptureSource()
        {
        }
    }
}
