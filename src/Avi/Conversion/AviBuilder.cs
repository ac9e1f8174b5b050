/*
 * Builds a video from a list of entries, each paired with a frame count, by writing bitmaps
 * through a FrameGrabber into one output file or one file per entry. ProcessSequence fills the
 * shared entries and counts lists. It may probe codecs with TestCodec to choose one, and only then
 * calls BuildVideo, which reads those lists. Each entry is either an image path, written as a
 * still for its count of frames, or a keyword that renders a transition between the images on
 * either side of it. Images pass through optional reflection, inversion, resizing and border steps
 * before being added, and an audio file can be written in after the video is closed.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Media;
using System.Drawing.Imaging;
using System.IO;
using ImageProcessing;
using ImageEffects;

namespace Avi.Conversion {
    internal class AviBuilder {

        /// <summary>
        /// Transition styles chosen from an entry's keyword. Unset (-1) marks a plain image entry,
        /// and the other members take the values 0 through 8 in declaration order.
        /// </summary>
        public enum TransformKind
        {
            Unset = -1, VerticalDown, VerticalUp, HorizontalLeft, HorizontalRight, SlideUp, SlideDown, SlideRight, SlideLeft, Crossfade
        }
        /// <summary>
        /// Entry strings, each an image path or a transition keyword. Index i lines up with
        /// counts[i], so ProcessSequence replaces both lists together before BuildVideo reads them.
        /// </summary>
        private ArrayList entries = new ArrayList();
        /// <summary>
        /// Frame count for each entry, held as objects and parsed back to int through ToString when
        /// frames are written.
        /// </summary>
        private ArrayList counts = new ArrayList();
        private PixelProcessor filters = new PixelProcessor();
        private TextHelper textHelper = new TextHelper();
        /// <summary>
        /// Loads the entry and count lists from inputPath and rejects the input when loading fails,
        /// when the lists differ in length or when they are empty. Otherwise it builds the output.
        /// Returns false on rejection or when BuildVideo reports a failure, and exceptions rethrown
        /// by BuildVideo reach the caller.
        /// </summary>
        internal bool ProcessSequence(string inputPath, string outputPath, int width, int height, string codecName, bool invert, bool fit, bool border, bool reflection, bool addTrailer, bool splitFiles, string audioFile, string pattern) {
            bool result = true;

            // Clearing first means a partial load, where ReadPairs succeeds but GetSecondColumn
            // throws, leaves the lists mismatched rather than holding data from an earlier input.
            entries.Clear();
            counts.Clear();
            PairListReader lister = new PairListReader();
            try
            {
                this.entries = lister.ReadPairs(inputPath);
                this.counts = lister.GetSecondColumn(inputPath);
            }
            catch (Exception)
            {
                Console.WriteLine("Could not load file: " + inputPath + "  This file will be skipped...");
                result = false;
            }
            // Every entry needs a frame count, so for example 5 entries with 4 counts, or no
            // entries at all, marks the input as bad.
            if (this.entries.Count != this.counts.Count || this.entries.Count == 0)
            {
                result = false;
            }
            if (result)
            {
                // "big" requests automatic selection. Each named codec is probed in turn at the
                // requested size, and the first that accepts a test write is used. If none does,
                // TieFighter is chosen, which BuildVideo maps to FrameTiming.DefaultCodec.
                if (codecName == "big")
                {
                    if (TestCodec(FrameTiming.GetCodec("CarOrange"), height, width))
                    {
                        codecName = "CarOrange";
                    }
                    else if (TestCodec(FrameTiming.GetCodec("CarRed"), height, width))
                    {
                        codecName = "CarRed";
                    }
                    else if (TestCodec(FrameTiming.GetCodec("YellowCab"), height, width))
                    {
                        codecName = "YellowCab";
                    }
                    else if (TestCodec(FrameTiming.GetCodec("YellowCab2"), height, width))
                    {
                        codecName = "YellowCab2";
                    }
                    else if (TestCodec(FrameTiming.GetCodec("YellowCab3"), height, width))
                    {
                        codecName = "YellowCab3";
                    }
                    else if (TestCodec(FrameTiming.GetCodec("Cayenne"), height, width))
                    {
                        codecName = "Cayenne";
                    }
                    else if (TestCodec(FrameTiming.GetCodec("CayenneRed"), height, width))
                    {
                        codecName = "CayenneRed";
                    }
                    else if (TestCodec(FrameTiming.GetCodec("CayenneOrange"), height, width))
                    {
                        codecName = "CayenneOrange";
                    }
                    else if (TestCodec(FrameTiming.GetCodec("TieFighter"), height, width))
                    {
                        codecName = "TieFighter";
                    }
                    else
                    {
                        codecName = "TieFighter";
                    }
                    Console.WriteLine("Small Model: " + codecName);
                }
                result = BuildVideo(inputPath, outputPath, width, height, codecName, invert, fit, border, reflection, addTrailer, splitFiles, audioFile, pattern);
            }
            else
            {
                Console.Write("Something wrong with this file.  Skipping...");
            }

            return result;

        }


        /// <summary>
        /// Probes the named codec with a test write at height 320 and width 280 and returns false
        /// only when that write fails. TieFighter is not probed because it selects
        /// FrameTiming.DefaultCodec.
        /// </summary>
        internal bool CheckInput(string codecName)
        {
            bool result = true;
            uint codec = FrameTiming.DefaultCodec;
            if (codecName != "TieFighter")
            {
                codec = FrameTiming.GetCodec(codecName);
                if (TestCodec(codec, 320, 280))
                {
                    Console.WriteLine("Codec " + codecName + "(");
                }
                else
                {
                    Console.WriteLine("File " + codecName + " could not be processed ");
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Writes every entry's frames, then the optional trailer, then closes the file and
        /// optionally writes the audio file into it. Failures while writing frames are logged and
        /// make the result false. An invalid grabber at the end, or any exception outside the inner
        /// handlers, is thrown to the caller.
        /// </summary>
        private bool BuildVideo(string inputPath, string outputPath, int width, int height, string codecName, bool invert, bool fit, bool border, bool reflection, bool addTrailer, bool splitFiles, string audioFile, string pattern) {
            bool result = true;
            // An empty string turns audio off, and any other value, null included, turns it on.
            bool addAudio = audioFile != "";
            Color borderColor = Color.Black;
            int borderWidth = 25;
            try
            {
                Console.WriteLine("Entries found: " + this.entries.Count + "");
                new ProcessorBase();
                ImageScaler scaler = new ImageScaler();

                // Fit selects scale mode 1 and otherwise mode 0, and that mode applies to every
                // later Resize call on this scaler.
                if (fit)
                {
                    scaler.SetScaleMode(1);
                }
                else
                {
                    scaler.SetScaleMode(0);
                }
                // Same name-to-codec rule as CheckInput: TieFighter means the default codec.
                uint codec = FrameTiming.DefaultCodec;
                if (codecName != "TieFighter")
                {
                    codec = FrameTiming.GetCodec(codecName);
                }
                string fileName = "";
                // In split mode each entry gets its own output, named outputPath + "^" + the
                // entry's text after its last "]" + "*th.bmp". This first grabber is closed and
                // replaced on the loop's first pass.
                if (splitFiles)
                {
                    fileName = outputPath + "^" + this.textHelper.GetFileName(this.entries[0].ToString()) + "*th.bmp";
                }
                else
                {
                    fileName = outputPath;
                }
                FrameGrabber grabber = new FrameGrabber(fileName, codec, 24u, width, height);
                // The flag is forced true here and read after the loop to decide between closing
                // and reporting the file or throwing.
                grabber.isValid = true;
                try
                {
                    // image starts as the closing resource and is replaced by each still entry.
                    // bitmapFinal gets a first copy so the Dispose call at the first transition
                    // frame has a bitmap to release.
                    Image image = AVIgenerate.Properties.Resources.ClosingImage;
                    Image previousImage = null;
                    Image nextImage = null;
                    Bitmap bitmapFinal;
                    bitmapFinal = new Bitmap(image);

                    for (int i = 0; i < entries.Count; i++)
                    {
                        // Closes the previous entry's file before opening this entry's own file.
                        if (splitFiles)
                        {
                            grabber.Close();
                            grabber.isValid = true;
                            grabber = new FrameGrabber(outputPath + "^" + this.textHelper.GetFileName(this.entries[i].ToString()) + "*th.bmp", codec, 24u, width, height);
                        }
                        Console.WriteLine("Adding: " + this.entries[i].ToString() + " x" + this.counts[i].ToString());
                        FadeTransition transform = new FadeTransition();
                        bool isTransition = true;
                        TransformKind kind = TransformKind.Unset;
                        // Keywords match case-insensitively with every "!" removed, so "tie!up"
                        // becomes TIEUP. Any other entry is read as an image file path.
                        string key = this.entries[i].ToString().ToUpper().Replace("!", "");
                        switch (key)
                        {
                            case "BACK":
                                kind = TransformKind.Crossfade;
                                break;
                            case "BNW":
                                kind = TransformKind.VerticalUp;
                                break;
                            case "BNWC":
                                kind = TransformKind.VerticalDown;
                                break;
                            case "CAYENNE_TIEUP":
                                kind = TransformKind.HorizontalLeft;
                                break;
                            case "CAYENNE_TIEDOWN":
                                kind = TransformKind.HorizontalRight;
                                break;
                            case "POLICE":
                                kind = TransformKind.SlideDown;
                                break;
                            case "RICECREAM":
                                kind = TransformKind.SlideUp;
                                break;
                            case "TIEDOWN":
                                kind = TransformKind.SlideRight;
                                break;
                            case "TIEUP":
                                kind = TransformKind.SlideLeft;
                                break;
                            default:
                                isTransition = false;
                                image = Image.FromStream(new MemoryStream(File.ReadAllBytes(entries[i].ToString())));
                                break;
                        }
                        if (isTransition)
                        {
                            // A transition blends the entries before and after it. At either end
                            // of the list, or when that neighbour starts with U+007F, the edge
                            // resource image is used instead.
                            if (i - 1 < 0)
                            {
                                previousImage = AVIgenerate.Properties.Resources.TransitionEdgeImage;
                            }
                            else
                            {
                                // Substring(0, 1) throws ArgumentOutOfRangeException on an empty
                                // neighbour entry, and the ArgumentException handler below catches
                                // it.
                                if (entries[i - 1].ToString().Substring(0, 1) == "\u007F")
                                {
                                    previousImage = AVIgenerate.Properties.Resources.TransitionEdgeImage;
                                }
                                else
                                {
                                    previousImage = Image.FromStream(new MemoryStream(File.ReadAllBytes(entries[i - 1].ToString())));
                                }
                            }
                            if (i + 1 >= entries.Count)
                            {
                                nextImage = AVIgenerate.Properties.Resources.TransitionEdgeImage;
                            }
                            else
                            {
                                if (entries[i + 1].ToString().Substring(0, 1) == "\u007F")
                                {
                                    nextImage = AVIgenerate.Properties.Resources.TransitionEdgeImage;
                                }
                                else
                                {
                                    nextImage = Image.FromStream(new MemoryStream(File.ReadAllBytes(entries[i + 1].ToString())));
                                }
                            }
                        }
                        // Effects apply to both transition endpoints or to the still image, in the
                        // order reflection, inversion, resize, border.
                        if (reflection)
                        {
                            if (isTransition)
                            {
                                previousImage = Effects.CreateReflection(previousImage, true);
                                nextImage = Effects.CreateReflection(nextImage, true);
                            }
                            else
                            {
                                image = Effects.CreateReflection(image, true);
                            }
                        }
                        if (invert)
                        {
                            if (isTransition)
                            {
                                previousImage = filters.InvertColors(previousImage);
                                nextImage = filters.InvertColors(nextImage);
                            }
                            else
                            {
                                image = filters.InvertColors(image);
                            }
                        }
                        // Transition endpoints are always resized to the target size, while still
                        // images are resized only when their size differs.
                        if (isTransition)
                        {
                            previousImage = scaler.Resize((Bitmap)previousImage, width, height);
                            nextImage = scaler.Resize((Bitmap)nextImage, width, height);
                        }
                        if (isTransition)
                        {
                            if (border)
                            {
                                previousImage = Effects.AddBorder(previousImage, borderWidth, borderColor);
                                nextImage = Effects.AddBorder(nextImage, borderWidth, borderColor);
                            }
                            transform.FirstImage = previousImage;
                            transform.SecondImage = nextImage;
                            // The transition renders counts[i] frames, which the loop below reads
                            // back by index 0 to count-1.
                            transform.FrameCount = int.Parse(this.counts[i].ToString());
                            // Crossfade has its own builder, and the other eight kinds map one to
                            // one onto TransitionKind.
                            if (kind == TransformKind.Crossfade)
                            {
                                transform.BuildCrossfadeFrames();
                            }
                            if (kind == TransformKind.VerticalUp)
                            {
                                transform.RenderTransition(TransitionKind.VerticalUp);
                            }
                            if (kind == TransformKind.VerticalDown)
                            {
                                transform.RenderTransition(TransitionKind.VerticalDown);
                            }
                            if (kind == TransformKind.HorizontalLeft)
                            {
                                transform.RenderTransition(TransitionKind.HorizontalLeft);
                            }
                            if (kind == TransformKind.HorizontalRight)
                            {
                                transform.RenderTransition(TransitionKind.HorizontalRight);
                            }
                            if (kind == TransformKind.SlideLeft)
                            {
                                transform.RenderTransition(TransitionKind.SlideLeft);
                            }
                            if (kind == TransformKind.SlideRight)
                            {
                                transform.RenderTransition(TransitionKind.SlideRight);
                            }
                            if (kind == TransformKind.SlideUp)
                            {
                                transform.RenderTransition(TransitionKind.SlideUp);
                            }
                            if (kind == TransformKind.SlideDown)
                            {
                                transform.RenderTransition(TransitionKind.SlideDown);
                            }
                        }
                        else
                        {
                            // A fresh Bitmap copy is made for each still entry, so the flips below
                            // never alter the decoded image.
                            bitmapFinal = new Bitmap(image);
                            if (bitmapFinal.Width != width || bitmapFinal.Height != height)
                            {
                                bitmapFinal = scaler.Resize(bitmapFinal, width, height);
                            }
                            if (border)
                            {
                                bitmapFinal = (Bitmap)Effects.AddBorder(bitmapFinal, borderWidth, borderColor);
                            }
                        }
                        // Writes counts[i] frames. A count of 3, for example, adds transition
                        // frames 0, 1 and 2, or the same still bitmap three times.
                        for (int j = 1; j <= Convert.ToInt32(this.counts[i].ToString()); j++)
                        {
                            if (isTransition)
                            {
                                // Releases the bitmap from the previous frame, or from the
                                // previous entry, before a copy of the next transition frame
                                // replaces it.
                                bitmapFinal.Dispose();
                                bitmapFinal = new Bitmap(transform.GetFrame(j - 1));
                                if (bitmapFinal.Width != width || bitmapFinal.Height != height)
                                {
                                    bitmapFinal = scaler.Resize(bitmapFinal, width, height);
                                }
                                grabber.AddFrame(bitmapFinal, false);
                            }
                            else
                            {
                                grabber.AddFrame(bitmapFinal, false);
                            }
                            // Rotate180FlipX amounts to a vertical flip. A still bitmap is reused,
                            // so its frames are added in alternating orientation, whereas a
                            // transition bitmap is replaced before its next use.
                            bitmapFinal.RotateFlip(RotateFlipType.Rotate180FlipX);
                        }
                    }
                    // The 60-frame closing trailer is added only to a single combined output,
                    // never to split files.
                    if (addTrailer && !splitFiles)
                    {
                        bitmapFinal = new Bitmap(AVIgenerate.Properties.Resources.ClosingImage);
                        bitmapFinal = scaler.Resize(bitmapFinal, width, height);
                        for (int k = 1; k <= 60; k++)
                        {
                            grabber.AddFrame(bitmapFinal, false);
                            bitmapFinal.RotateFlip(RotateFlipType.Rotate180FlipX);
                        }
                    }
                }
                catch (ArgumentException ex)
                {
                    result = false;
                    Console.WriteLine("WARNING: Got an Arguement Exception" + ex.ToString());
                }
                catch (AccessViolationException)
                {
                    result = false;
                    Console.WriteLine("WARNING: Got an Access Violation Exception");
                }
                catch (Exception ex)
                {
                    result = false;
                    Console.WriteLine("WARNING: Got an Exception" + ex.ToString());
                }
                // Exceptions caught above do not skip this check, so a partly written file is
                // still closed while the grabber stays valid.
                if (grabber.isValid)
                {
                    grabber.Close();
                    if (splitFiles)
                    {
                        Console.WriteLine("Sequence saved to - " + outputPath + "");
                    }
                    else
                    {
                        Console.WriteLine("Sequence saved to - " + outputPath);
                    }
                }
                else
                {
                    Console.WriteLine("Video Not Saved");
                    // This throw passes through the outer catch below, which rethrows it to the
                    // caller, so the audio step is never reached.
                    throw new Exception("ERROR: This file type is not supported by Windows Media.");
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            // Runs only after the video file has been closed. Its failures are logged and leave
            // the result unchanged.
            if (addAudio)
            {
                try
                {
                    Console.WriteLine("Adding Headers...");
                    ImageDocument document = new ImageDocument(outputPath, true);
                    document.WriteFrame(audioFile, 0);
                    document.Close();
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Could not write headers... " + ex);
                }
            }
            return result;
        }

        /// <summary>
        /// Probes a codec by writing three frames of the resized closing image to a temporary file
        /// named after the codec number, then deleting that file. Returns the grabber's isValid
        /// after the writes, or false if adding frames throws. Exceptions from creating the grabber
        /// propagate to the caller.
        /// </summary>
        private bool TestCodec(uint codec, int height, int width)
        {
            bool result = true;

            try
            {
                FrameGrabber grabber = new FrameGrabber("" + codec.ToString() + "*th.bmp", codec, 24u, width, height);
                try
                {
                    Image image = AVIgenerate.Properties.Resources.ClosingImage;
                    Bitmap bitmapFinal = new Bitmap(image);
                    image = AVIgenerate.Properties.Resources.ClosingImage;
                    bitmapFinal = new Bitmap(image);
                    ImageScaler scaler = new ImageScaler();
                    bitmapFinal = scaler.Resize(bitmapFinal, width, height);
                    grabber.AddFrame(bitmapFinal, true);
                    bitmapFinal.RotateFlip(RotateFlipType.Rotate180FlipX);
                    grabber.AddFrame(bitmapFinal, true);
                    bitmapFinal.RotateFlip(RotateFlipType.Rotate180FlipX);
                    grabber.AddFrame(bitmapFinal, true);
                    bitmapFinal.RotateFlip(RotateFlipType.Rotate180FlipX);
                    if (grabber.isValid)
                    {
                        grabber.Close();
                        result = true;
                    }
                    else
                    {
                        grabber.Close();
                        result = false;
                    }
                }
                catch (Exception)
                {
                    grabber.Close();
                    result = false;
                }
                try
                {
                    // A failed delete is only logged, so a leftover probe file does not change the
                    // result.
                    File.Delete("" + codec.ToString() + "*th.bmp");
                }
                catch (Exception ex)
                {
                    Console.WriteLine("" + ex.ToString());
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }

        public AviBuilder() {
        }
    }
}
