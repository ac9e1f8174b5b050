/*
 * Builds AVI files through the command line, then opens them with ImageDocument to add sound,
 * crop, export streams and create frames. The resulting files are checked frame by frame and byte
 * by byte. Wave and WaveData give the 16-bit sound the expected bytes to compare with. The last
 * test writes a new file without the command line.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using Avi.Conversion;
using ImageProcessing;
using Xunit;
using static AviConversion.Tests.Workspace;

namespace AviConversion.Tests
{
    public class DocumentTests : Workspace
    {
        // two seconds at 24 frames a second: one red, one blue, and two seconds of sound at 8000 Hz
        private static void TwoSecondVideo(params string[] options)
        {
            // Each entry shows its image for 24 frames, so the video has 48: 24 red, then 24 blue.
            List(Image("red.png", 80, 60, Color.Red, Color.Red) + ";24", Image("blue.png", 80, 60, Color.Blue, Color.Blue) + ";24");
            Assert.Equal(0, Start(new[] { "list.txt", "in.avi", "80", "60", "TieFighter" }.Concat(options).ToArray()));
        }

        [Fact]
        public void AudioOptionAddsTheWavAsSecondStream()
        {
            TwoSecondVideo("-audio", Wave("tone.wav", 8000, 16000));

            Assert.Equal(48, Frames("in.avi").Length);
            Assert.Equal(WaveData("tone.wav"), Audio("in.avi"));
        }

        [Fact]
        public void AudioFromALaterFrameStartsWithSilence()
        {
            TwoSecondVideo();
            Wave("tone.wav", 8000, 16000);

            ImageDocument document = new ImageDocument("in.avi", true);
            document.WriteFrame("tone.wav", 12);
            document.Close();

            // half a second at 24 frames a second: 4000 samples, less one
            byte[] audio = Audio("in.avi");
            // Each 16-bit sample takes two bytes, so the silence is 7998 bytes and the tone's
            // 16000 samples add 32000.
            Assert.Equal(3999 * 2 + 32000, audio.Length);
            Assert.All(audio.Take(3999 * 2), b => Assert.Equal(0, b));
            Assert.Equal(WaveData("tone.wav"), audio.Skip(3999 * 2));
        }

        [Fact]
        public void CropFileKeepsTheFramesAndSoundOfTheSection()
        {
            TwoSecondVideo("-audio", Wave("tone.wav", 8000, 16000));

            ImageDocument source = new ImageDocument("in.avi", true);
            source.CropFile("cut.avi", 0.5f, 1.5f).Close();
            source.Close();

            Bitmap[] frames = Frames("cut.avi");
            // From 0.5 s to 1.5 s at 24 frames a second covers source frames 12 through 36, 25 in
            // all. Cut frame 11 is source frame 23, the last red one, and cut frame 12 is source
            // frame 24, the first blue one.
            Assert.Equal(25, frames.Length);
            Near(Color.Red, frames[11].GetPixel(40, 30));
            Near(Color.Blue, frames[12].GetPixel(40, 30));
            // Skipping 8000 bytes skips 4000 samples, half a second at 8000 Hz. The next 16000
            // bytes are the following second.
            Assert.Equal(WaveData("tone.wav").Skip(8000).Take(16000), Audio("cut.avi"));

            // Opening a file that does not exist throws.
            Assert.ThrowsAny<Exception>(() => new ImageDocument("missing.avi", true));
        }

        [Fact]
        public void SavedStreamsKeepTheirSamples()
        {
            TwoSecondVideo("-audio", Wave("tone.wav", 8000, 16000));

            ImageDocument document = new ImageDocument("in.avi", true);
            document.AddPixelBuffer().ExportStream("sound.wav");
            Frame video = document.AddFrame();
            video.ExportStream("video.avi");
            // GetFrame(1) gives a stream that saves the same 48 frames as the one from AddFrame.
            ImageDocument.RestrictAccess("chosen.avi", document.GetFrame(1));
            document.Close();

            Assert.Equal(WaveData("tone.wav"), WaveData("sound.wav"));
            foreach (string saved in new[] { "video.avi", "chosen.avi" })
            {
                Bitmap[] frames = Frames(saved);
                Assert.Equal(48, frames.Length);
                Near(Color.Red, frames[0].GetPixel(40, 30));
                Near(Color.Blue, frames[47].GetPixel(40, 30));
            }
        }

        [Fact]
        public void CreateFrameWritesUncompressedAndRefusesAMissingCodec()
        {
            Bitmap red = new Bitmap(Image("red.png", 80, 60, Color.Red, Color.Blue));
            ImageDocument document = new ImageDocument("new.avi", false);
            // 240 is the row stride of an 80-pixel frame at three bytes per pixel.
            Frame created = document.CreateFrame(true, 12, 80, 60, 240, PixelFormat.Format24bppRgb);
            created.AddBitmap(red);
            created.AddBitmap(red);
            SessionParams options = new SessionParams();
            options.fccHandler = FrameTiming.GetCodec("ABCD");
            // The failed creation with an uninstalled codec leaves the document usable, so it
            // still closes with its two uncompressed frames.
            Assert.ThrowsAny<Exception>(() => document.CreateFrame(options, 12, red));
            document.Close();

            Bitmap[] frames = Frames("new.avi");
            Assert.Equal(2, frames.Length);
            // Red at the top and blue at the bottom show that the rows were not stored upside
            // down.
            Near(Color.Red, frames[1].GetPixel(40, 5));
            Near(Color.Blue, frames[1].GetPixel(40, 55));
        }
    }
}
