/*
 * Runs the command-line program, or VerificationRunner, on list files of images, frame counts and
 * transition keywords. The tests then read the written frames back and check counts, sizes and
 * sample pixel colours. The checks cover scaling, crossfade and scroll transitions, picture
 * options, the trailer, split output, codec names and failing inputs. Near compares colours with
 * some tolerance, so the checks survive codec rounding.
 */
using System.Drawing;
using System.IO;
using ImageProcessing;
using Xunit;
using static AviConversion.Tests.Workspace;

namespace AviConversion.Tests
{
    public class VideoJobTests : Workspace
    {
        [Fact]
        public void ListOfImagesBecomesAVideo()
        {
            // A comma also separates the count from the file name: 5 + 7 gives 12 frames, and the
            // 40 by 30 images are scaled up to 80 by 60.
            List(Image("halves.png", 40, 30, Color.Red, Color.Blue) + ";5", Image("green.png", 40, 30, Color.Lime, Color.Lime) + ",7");

            Assert.Equal(0, Start("list.txt", "out.avi", "80", "60", "TieFighter"));

            Bitmap[] frames = Frames("out.avi");
            Assert.Equal(12, frames.Length);
            Assert.Equal(new Size(80, 60), frames[0].Size);
            Near(Color.Red, frames[4].GetPixel(40, 5));
            Near(Color.Blue, frames[4].GetPixel(40, 55));
            Near(Color.Lime, frames[11].GetPixel(40, 30));
        }

        [Fact]
        public void CrossfadeMiddleFrameLiesBetweenTheImages()
        {
            List(Image("black.png", 80, 60, Color.Black, Color.Black) + ";1", "BACK;5", Image("white.png", 80, 60, Color.White, Color.White) + ";1");

            Assert.Equal(0, Start("list.txt", "out.avi", "80", "60", "TieFighter"));

            Bitmap[] frames = Frames("out.avi");
            // One black frame, five fade frames and one white frame. Index 3 is the middle of the
            // fade, and index 5 is its last step, already near white.
            Assert.Equal(7, frames.Length);
            int middle = frames[3].GetPixel(40, 30).R;
            Assert.InRange(middle, 30, 225);
            Near(Color.White, frames[5].GetPixel(40, 30));

            // over 100 frames the rounded step adds up to more than 255: the fade must still only grow brighter
            List("black.png;1", "BACK;100", "white.png;1");
            Assert.Equal(0, Start("list.txt", "long.avi", "80", "60", "TieFighter"));
            AlwaysBrighter(Frames("long.avi"), 40, 30);
        }

        private static void AlwaysBrighter(Bitmap[] frames, int x, int y)
        {
            // Compares the green value of one pixel with the frame before. Black, red and blue
            // have no green, so growing green means the fade is moving toward white.
            for (int i = 1; i < frames.Length; i++)
                Assert.True(frames[i].GetPixel(x, y).G >= frames[i - 1].GetPixel(x, y).G, "frame " + i + " is darker than the one before");
        }

        [Fact]
        public void ImageProcessingPartBuildsTheVideoAndFailsOnANonImage()
        {
            // a large image that -fit scales, one of the video's size, and this part's blend keyword (one of the program's hidden strings)
            List(Image("large.png", 160, 120, Color.Red, Color.Blue) + ";1", Image("halves.png", 80, 60, Color.Red, Color.Blue) + ";1",
                StringDecoder.DecodeString("{łɂ͆ф") + ";100", Image("white.png", 80, 60, Color.White, Color.White) + ";1");
            Assert.True(new VerificationRunner().RunAndReport(true, "list.txt", "out.avi", 80, 60, "DIB", false, true, false, false, false, false, ""));

            Bitmap[] frames = Frames("out.avi");
            // One frame for each still plus 100 for the blend: 1 + 1 + 100 + 1 = 103.
            Assert.Equal(103, frames.Length);
            foreach (Bitmap still in new[] { frames[0], frames[1] })
            {
                Near(Color.Red, still.GetPixel(40, 5));
                Near(Color.Blue, still.GetPixel(40, 55));
            }
            AlwaysBrighter(frames, 40, 5);

            File.WriteAllText("text.png", "not an image");
            List("text.png;1");
            // A file that is not an image makes the run report false rather than throw.
            Assert.False(new VerificationRunner().RunAndReport(true, "list.txt", "text.avi", 80, 60, "DIB", false, false, false, false, false, false, ""));
        }

        [Fact]
        public void ScrollEndsOnTheSecondImage()
        {
            // the keyword is upper-cased before it is matched
            List(Image("red.png", 80, 60, Color.Red, Color.Red) + ";1", "BnWC;4", Image("blue.png", 80, 60, Color.Blue, Color.Blue) + ";1");

            Assert.Equal(0, Start("list.txt", "out.avi", "80", "60", "TieFighter"));

            Bitmap[] frames = Frames("out.avi");
            // One red frame, four scroll frames and one blue frame. Midway, frame 2 shows red
            // above and blue below, and by frame 4 blue fills the picture.
            Assert.Equal(6, frames.Length);
            Near(Color.Red, frames[2].GetPixel(40, 5));
            Near(Color.Blue, frames[2].GetPixel(40, 55));
            Near(Color.Blue, frames[4].GetPixel(40, 5));
            Near(Color.Blue, frames[4].GetPixel(40, 55));
        }

        [Fact]
        public void FitLetterboxesAndPlainScalingStretches()
        {
            List(Image("wide.png", 160, 40, Color.White, Color.White) + ";1");

            Assert.Equal(0, Start("list.txt", "fit.avi", "80", "60", "TieFighter", "-fit"));
            Assert.Equal(0, Start("list.txt", "plain.avi", "80", "60", "TieFighter"));

            Bitmap fit = Frames("fit.avi")[0], plain = Frames("plain.avi")[0];
            // A 160 by 40 image fitted into 80 by 60 becomes 80 by 20, leaving (60 − 20) / 2 = 20
            // black rows above and below. Without -fit the image is stretched, so row 2 is white.
            Near(Color.Black, fit.GetPixel(40, 2));
            Near(Color.White, fit.GetPixel(40, 30));
            Near(Color.Black, fit.GetPixel(40, 57));
            Near(Color.White, plain.GetPixel(40, 2));
        }

        [Fact]
        public void OptionsChangeThePicture()
        {
            List(Image("red.png", 80, 60, Color.Red, Color.Red) + ";1");

            Assert.Equal(0, Start("list.txt", "invert.avi", "80", "60", "TieFighter", "-invert"));
            Assert.Equal(0, Start("list.txt", "border.avi", "80", "60", "TieFighter", "-border"));
            Assert.Equal(0, Start("list.txt", "reflection.avi", "80", "60", "TieFighter", "-reflection"));

            // Inverting red (255, 0, 0) gives (0, 255, 255), which is cyan.
            Near(Color.Cyan, Frames("invert.avi")[0].GetPixel(40, 30));
            Bitmap border = Frames("border.avi")[0];
            Near(Color.Black, border.GetPixel(2, 2));
            Near(Color.Red, border.GetPixel(40, 30));
            Bitmap reflection = Frames("reflection.avi")[0];
            Near(Color.Black, reflection.GetPixel(2, 20));
            Near(Color.Red, reflection.GetPixel(40, 20));
        }

        [Fact]
        public void TrailerAddsSixtyFrames()
        {
            List(Image("red.png", 80, 60, Color.Red, Color.Red) + ";3");

            Assert.Equal(0, Start("list.txt", "out.avi", "80", "60", "TieFighter", "-trailer"));

            // The 3 listed frames plus the 60 that -trailer adds.
            Assert.Equal(63, Frames("out.avi").Length);
        }

        [Fact]
        public void SplitWritesOneFilePerEntry()
        {
            List(Image("a.png", 80, 60, Color.Red, Color.Red) + ";2", Image("b.png", 80, 60, Color.Blue, Color.Blue) + ";3");

            Assert.Equal(0, Start("list.txt", "out.avi", "80", "60", "TieFighter", "-split"));

            // Each entry yields its own frames, 2 and 3, found by a pattern built from the output
            // name, a caret and the entry's file name.
            Assert.Equal(2, Frames("out.avi^a.png*th.bmp").Length);
            Assert.Equal(3, Frames("out.avi^b.png*th.bmp").Length);
        }

        [Fact]
        public void CodecNamesThatWriteHere()
        {
            List(Image("red.png", 80, 60, Color.Red, Color.Red) + ";2");

            foreach (string codec in new[] { "DIB", "big" })
            {
                // Both DIB and big are accepted as codec names and write the 2 listed frames.
                Assert.Equal(0, Start("list.txt", codec + ".avi", "80", "60", codec));
                Assert.Equal(2, Frames(codec + ".avi").Length);
            }
        }

        [Fact]
        public void MissingImageOrEmptyListFails()
        {
            List(Image("red.png", 80, 60, Color.Red, Color.Red) + ";2", "missing.png;2");
            // A missing image, an unreadable image, an empty list, a missing list and no arguments
            // all end with exit code 1.
            Assert.Equal(1, Start("list.txt", "out.avi", "80", "60", "TieFighter"));

            File.WriteAllText("text.png", "not an image");
            List("red.png;2", "text.png;2");
            Assert.Equal(1, Start("list.txt", "text.avi", "80", "60", "TieFighter"));

            List();
            Assert.Equal(1, Start("list.txt", "empty.avi", "80", "60", "TieFighter"));
            Assert.Equal(1, Start("nolist.txt", "none.avi", "80", "60", "TieFighter"));
            Assert.Equal(1, Start());
        }
    }
}
