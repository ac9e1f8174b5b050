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
                this.firstColumn.Clear();
                this.secondColumn.Clear();
                try
                {
                    StreamReader streamReader = File.OpenText(path);
                    string str = streamReader.ReadLine();
                    char[] chrArray = new char[] { ';', ',' };
                    while (str != null)
                    {
                        string[] strArrays = str.Split(chrArray);
                        try
                        {
                            if (strArrays.Length < 2)
                            {
                                this.secondColumn.Add(StringDecoder.DecodeString("0ı"));
                            }
                            else
                            {
                                this.secondColumn.Add(strArrays[1]);
                            }
                            this.firstColumn.Add(strArrays[0]);
                        }
                        catch (ArgumentException)
                        {
                            Console.WriteLine(string.Concat(StringDecoder.DecodeString(""), strArrays[0]));
                        }
						str = streamReader.ReadLine();
                    }
                    streamReader.Close();
                }
                catch (Exception exception1)
                {
                    Exception exception = exception1;
                    Console.Write(string.Concat(StringDecoder.DecodeString(""), exception.Message, StringDecoder.DecodeString("\u000B")));
                    throw new Exception();
                }
            }
            catch (Exception exception3)
            {
                Exception exception2 = exception3;
                throw exception2;
            }
            ArrayList arrayLists1 = this.firstColumn;
            return arrayLists1;
        }

        internal ArrayList GetSecondColumn(string path)
        {
            ArrayList arrayLists = this.secondColumn;
            return arrayLists;
        }
    }
}
