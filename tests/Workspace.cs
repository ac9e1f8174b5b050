using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Avi.Conversion;
using ImageProcessing;
using Xunit;

// the program writes its result files into the working folder, which each test sets
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AviConversion.Tests
{
    /// <summary>
    /// A fresh working folder for one test, with the images, lists and WAV files it makes,
    /// and what the project's own classes read back from the AVI files written there.
    /// </summary>
    public class Workspace : IDisposable
    {
        private readonly string previous = Environment.CurrentDirectory;
        private readonly string folder = Path.Combine(Path.GetTempPath(), "avitest" + Guid.NewGuid().ToString("N"));

        public Workspace()
        {
            Directory.CreateDirectory(folder);
            Environment.CurrentDirectory = folder;
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = previous;
            Directory.Delete(folder, true);
        }

        public static int Start(params string[] args)
        {
            return Program.Main(args);
        }

        /// <summary>A PNG of width x height, its top half one colour and its bottom half another.</summary>
        public static string Image(string name, int width, int height, Color top, Color bottom)
        {
            using (Bitmap bitmap = new Bitmap(width, height))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(bottom);
                using (Brush brush = new SolidBrush(top))
                    graphics.FillRectangle(brush, 0, 0, width, height / 2);
                bitmap.Save(name, ImageFormat.Png);
            }
            return name;
        }

        public static string List(params string[] lines)
        {
            File.WriteAllLines("list.txt", lines);
            return "list.txt";
        }

        /// <summary>A mono 16-bit WAV of count samples at rate, none of them silent.</summary>
        public static string Wave(string name, int rate, int count)
        {
            using (BinaryWriter writer = new BinaryWriter(File.Create(name)))
            {
                writer.Write(Encoding.ASCII.GetBytes("RIFF"));
                writer.Write(36 + count * 2);
                writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
                writer.Write(16);
                writer.Write((short)1);
                writer.Write((short)1);
                writer.Write(rate);
                writer.Write(rate * 2);
                writer.Write((short)2);
                writer.Write((short)16);
                writer.Write(Encoding.ASCII.GetBytes("data"));
                writer.Write(count * 2);
                for (int i = 0; i < count; i++)
                    writer.Write((short)(100 + i % 1000));
            }
            return name;
        }

        /// <summary>The samples of a WAV file's data chunk.</summary>
        public static byte[] WaveData(string name)
        {
            byte[] file = File.ReadAllBytes(name);
            int at = 12;
            while (Encoding.ASCII.GetString(file, at, 4) != "data")
                at += 8 + BitConverter.ToInt32(file, at + 4);
            byte[] data = new byte[BitConverter.ToInt32(file, at + 4)];
            Array.Copy(file, at + 8, data, 0, data.Length);
            return data;
        }

        public static Bitmap[] Frames(string avi)
        {
            ImageDocument document = new ImageDocument(avi, true);
            Frame video = document.AddFrame();
            Bitmap[] frames = new Bitmap[NativeMethods.AVIStreamLength(video.AviStream.ToInt32())];
            video.OpenFrames();
            for (int i = 0; i < frames.Length; i++)
                frames[i] = video.GetBitmap(i);
            video.CloseFrames();
            document.Close();
            return frames;
        }

        public static byte[] Audio(string file)
        {
            ImageDocument document = new ImageDocument(file, true);
            EncoderConfig info = new EncoderConfig();
            NativeMethods.ColorInfo format = new NativeMethods.ColorInfo();
            int length = 0;
            IntPtr buffer = document.AddPixelBuffer().AllocateBuffer(ref info, ref format, ref length);
            byte[] data = new byte[length];
            Marshal.Copy(buffer, data, 0, length);
            Marshal.FreeHGlobal(buffer);
            document.Close();
            return data;
        }

        /// <summary>Colours within a few steps of each other (GDI+ rounds when it scales and blends).</summary>
        public static void Near(Color expected, Color actual)
        {
            Assert.True(Math.Abs(expected.R - actual.R) < 8 && Math.Abs(expected.G - actual.G) < 8 && Math.Abs(expected.B - actual.B) < 8,
                "expected " + expected + ", got " + actual);
        }
    }
}
