/*
 * Reads a text file line by line, splits each line on semicolons and commas, and keeps the first
 * and second fields of every line in two parallel lists owned by the instance. ReadPairs refills
 * both lists and returns the first. GetSecondColumn then hands out the second list, so it reflects
 * only the most recent ReadPairs call.
 */
using System;
using System.Collections;
using System.IO;

namespace ImageProcessing
{
    internal class PairListReader
    {
        private ArrayList firstColumn = new ArrayList();

        private ArrayList secondColumn = new ArrayList();

        internal ArrayList ReadPairs(string path)
        {
            try
            {
                // Both lists are emptied before reading, so a second call replaces the earlier
                // results instead of appending to them, and the lists stay index-aligned for one
                // file.
                this.firstColumn.Clear();
                this.secondColumn.Clear();
                try
                {
                    StreamReader streamReader = File.OpenText(path);
                    string line = streamReader.ReadLine();
                    char[] separators = new char[] { ';', ',' };
                    while (line != null)
                    {
                        string[] fields = line.Split(separators);
                        try
                        {
                            // A line with no separator yields one field, so a fixed default is
                            // stored as its second value to keep both lists the same length; for
                            // "a;b,c" only a and b are kept.
                            if (fields.Length < 2)
                            {
                                this.secondColumn.Add(StringDecoder.DecodeString("0ı"));
                            }
                            else
                            {
                                this.secondColumn.Add(fields[1]);
                            }
                            this.firstColumn.Add(fields[0]);
                        }
                        catch (ArgumentException)
                        {
                            Console.WriteLine(string.Concat(StringDecoder.DecodeString(""), fields[0]));
                        }
						line = streamReader.ReadLine();
                    }
                    streamReader.Close();
                }
                catch (Exception exception)
                {
                    Console.Write(string.Concat(StringDecoder.DecodeString(""), exception.Message, StringDecoder.DecodeString("\u000B")));
                    // Any failure to open or read the file is printed with its message and then
                    // surfaced as a plain Exception.
                    throw new Exception();
                }
            }
            catch (Exception exception)
            {
                throw exception;
            }
            return this.firstColumn;
        }

        internal ArrayList GetSecondColumn(string path)
        {
            return this.secondColumn;
        }
    }
}
