/*
 * Parses the command line into one of three runs and turns its true or false result into exit code
 * 0 or 1.
 */
using System;
using ImageProcessing;

namespace Avi.Conversion
{
    /// <summary>
    /// The program's start: builds a video from a list, or checks the codecs.
    /// </summary>
    class Program
    {
        internal static int Main(string[] args)
        {
            bool result;
            int width, height;
            // -codecs writes the report and always counts as success.
            if (args.Length == 1 && args[0] == "-codecs")
            {
                new VerificationRunner().WriteReport(false);
                result = true;
            }
            else if (args.Length == 2 && args[0] == "-check")
            {
                result = new VerificationRunner().ValidateName(args[1], false);
            }
            else if (args.Length >= 5 && int.TryParse(args[2], out width) && int.TryParse(args[3], out height))
            {
                // Building needs LIST OUT WIDTH HEIGHT CODEC with numeric sizes. If either size is
                // not a number, the arguments fall through to Usage.
                bool invert = false, fit = false, border = false, reflection = false, trailer = false, split = false;
                string audio = "";
                // Options start after the fifth argument and may come in any order or repeat. An
                // unknown option prints usage and stops.
                for (int i = 5; i < args.Length; i++)
                {
                    switch (args[i])
                    {
                        case "-invert": invert = true; break;
                        case "-fit": fit = true; break;
                        case "-border": border = true; break;
                        case "-reflection": reflection = true; break;
                        case "-trailer": trailer = true; break;
                        case "-split": split = true; break;
                        case "-audio":
                            // -audio takes the next argument as its file. With six arguments
                            // ending in -audio, ++i reaches 6 and usage is shown.
                            if (++i == args.Length) return Usage();
                            audio = args[i];
                            break;
                        default: return Usage();
                    }
                }
                result = new Verifier().RunCheck(false, args[0], args[1], width, height, args[4], invert, fit, border, reflection, trailer, split, audio, "");
            }
            else
            {
                return Usage();
            }
            return result ? 0 : 1;
        }

        static int Usage()
        {
            Console.WriteLine("usage: AviConversion LIST OUT WIDTH HEIGHT CODEC [-invert] [-fit] [-border] [-reflection] [-trailer] [-split] [-audio WAV] | -codecs | -check CODEC");
            // Returns 1, so every usage error also ends with a failing exit code.
            return 1;
        }
    }
}
