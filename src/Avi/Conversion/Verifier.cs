/*
 * Runs checks through AviBuilder and reports their results. RunCheck forwards its settings to
 * ProcessSequence and returns that result, printing a line when it is false and writing the result
 * text when console is set. ReportChecks passes a fixed series of StringDecoder.DecodeString
 * results to CheckValue, which creates a new AviBuilder for each, calls CheckInput and writes the
 * answer with File.WriteAllText; the assembled list is then printed and optionally saved. Every
 * method catches exceptions only to rethrow them, so failures reach the caller.
 */
using System;
using System.Text;
namespace Avi.Conversion
{
    /// <summary>
    /// Holds no fields; each call creates its own AviBuilder.
    /// </summary>
    class Verifier
    {
        /// <summary>
        /// C# 呼出メソッド
        /// </summary>
        /// <param name="console">コンソールモード</param>
        /// <param name="src">素材ファイルパス名</param>
        /// <param name="dst">保存ファイルパス名</param>
        /// <param name="Width">動画サイズ：横</param>
        /// <param name="Height">動画サイズ：縦</param>
        /// <param name="codecName">圧縮コーデック</param>
        /// <param name="invert">true ：色を反転する</param>
        /// <param name="fit">true ：縦横比を保って縮小（レターボックス）</param>
        /// <param name="border">true ：枠を付ける</param>
        /// <param name="reflection">true ：反射を付ける</param>
        /// <param name="trailer">true ：閉じの画像を60コマ追加</param>
        /// <param name="split">true ：項目ごとにファイルを分ける</param>
        /// <param name="audio">追加する音声（WAVファイル）</param>
        /// <param name="options">オプション登録記述文字列</param>
        /// <returns></returns>
        public bool RunCheck(
                bool console,
                string src ,
                string dst ,
                int Width ,
                int Height ,
                string codecName ,
                bool invert ,
                bool fit ,
                bool border ,
                bool reflection ,
                bool trailer ,
                bool split ,
                string audio ,
                string options
                           )
        {

            // The initial true is replaced by ProcessSequence's result; if that call throws, the
            // exception leaves the method instead.
            bool Result = true ;

            try {
                AviBuilder builder = new AviBuilder() ;

                // Arguments pass through unchanged and in the same order, except console, which
                // only decides whether the result is written out below.
                Result = builder.ProcessSequence(
                            src ,
                            dst ,
                            Width ,
                            Height ,
                            codecName ,
                            invert ,
                            fit ,
                            border ,
                            reflection ,
                            trailer ,
                            split ,
                            audio ,
                            options
                                   ) ;

                // A false result adds a console line; the method still returns false.
                if ( Result == false)
                {
                    System.Console.WriteLine("") ;
                }
                // The console flag controls the file write, not console output.
                if ( console )
                {
                    System.IO.File.WriteAllText(
                        "",
                        Result.ToString()
                        ) ;
                }

            } catch (Exception e)
            {
                // Rethrowing means a failed build returns no value; callers receive the exception.
                throw e ;
            }

            return Result ;
        }

        ////////////////////////////////////////////////////////////////
        /// <summary>
        /// チェック結果一覧作成
        /// </summary>
        /// <param name="dsp">ファイルに書き出す？</param>
        internal void ReportChecks( bool dsp )
        {
            try {

                // Starts empty and is extended after each check that returns true.
                string codec_list = "" ;

                // Each check passes a StringDecoder.DecodeString result as codecName with dsp
                // false; the checks run in the order written, each on a fresh AviBuilder, and each
                // also writes its answer through CheckValue.
                if( this.CheckValue( StringDecoder.DecodeString( "JŌɌ̈́" ) , false ) )
                    codec_list += "" ;

                // This append runs regardless of any check.
                codec_list += "" ;

                if( this.CheckValue( StringDecoder.DecodeString( "Iķɑ̳" ) , false ) )
                    codec_list += "" ;

                if( this.CheckValue( StringDecoder.DecodeString( "VŗȰ̰" ) , false ) )
                    codec_list += "" ;

                if( this.CheckValue( StringDecoder.DecodeString( "MőȰ̰" ) , false ) )
                    codec_list += "" ;

                if( this.CheckValue( StringDecoder.DecodeString( "Mŕȱ̱" ) , false ) )
                    codec_list += "" ;

                if( this.CheckValue( StringDecoder.DecodeString( "Mŕȱ̳" ) , false ) )
                    codec_list += "" ;

                if( this.CheckValue( StringDecoder.DecodeString( "Mŕȶ̱" ) , false ) )
                    codec_list += "" ;

                if( this.CheckValue( StringDecoder.DecodeString( "Mŕȷ̱" ) , false ) )
                    codec_list += "" ;

                if( this.CheckValue( StringDecoder.DecodeString( "MőɃ͖" ) , false ) )
                    codec_list += "" ;

                if( this.CheckValue( StringDecoder.DecodeString( "]ŀȳ̳" ) , false ) )
                    codec_list += "" ;

                if( this.CheckValue( StringDecoder.DecodeString( "MŚɗ͗" ) , false ) )
                    codec_list += "" ;

                if( this.CheckValue( StringDecoder.DecodeString( "]Ŗɔ̸" ) , false ) )
                    codec_list += "" ;

                if( this.CheckValue( StringDecoder.DecodeString( "]ŕȻ̳" ) , false ) )
                    codec_list += "" ;

                if( this.CheckValue( StringDecoder.DecodeString( "]Ŗɛ̳" ) , false ) )
                    codec_list += "" ;

                if( this.CheckValue( StringDecoder.DecodeString( "IőɎ̈́" ) , false ) )
                    codec_list += "" ;

                if( this.CheckValue( StringDecoder.DecodeString( "SŎɔ̰" ) , false ) )
                    codec_list += "" ;

                if( this.CheckValue( StringDecoder.DecodeString( "SŎɔ̳" ) , false ) )
                    codec_list += "" ;

                if( this.CheckValue( StringDecoder.DecodeString( "SŎɔ̲" ) , false ) )
                    codec_list += "" ;

                if( this.CheckValue( StringDecoder.DecodeString( "IŐɔ͂" ) , false ) )
                    codec_list += "" ;

                if( this.CheckValue( StringDecoder.DecodeString( "Gŕɋͅ" ) , false ) )
                    codec_list += "" ;

                // The console line wraps the list between two DecodeString results and ends with
                // the dsp value as text.
                System.Console.WriteLine(
                    StringDecoder.DecodeString( "\u000B" ) + codec_list + StringDecoder.DecodeString( "\u000B" ) + dsp
                                            ) ;

                // With dsp true the list is also written through File.WriteAllText using
                // Encoding.Unicode, that is UTF-16.
                if( dsp )
                {
                    System.IO.File.WriteAllText(
                        ""  ,
                        codec_list ,
                        System.Text.Encoding.Unicode
                                               ) ;
                }

            } catch (Exception e)
            {
                throw e ;
            }

        }

        ////////////////////////////////////////////////////////////////
        /// <summary>
        /// 指定値をチェックし有ればTRUE
        /// </summary>
        /// <param name="codecName">チェック対象</param>
        /// <param name="dsp">ダイアログ表示？</param>
        /// <returns></returns>
        internal bool CheckValue(string codecName , bool dsp)
        {
            // The answer starts true but is replaced by CheckInput's result unless that call
            // throws.
            bool ans = true ;

            try
            {
                // A new AviBuilder per call, so no builder state carries from one check to the
                // next.
                AviBuilder builder = new AviBuilder() ;
                ans = builder.CheckInput( codecName );
                // The answer is written as "True" or "False" before it is returned, so every check
                // leaves a write behind.
                System.IO.File.WriteAllText(
                    ""  ,
                    ans.ToString()                          // 結果をテキストファイルに書く
                                           ) ;
            }
            catch (Exception e)
            {
                throw e ;
            }

            return ans ;
        }
    }
}
