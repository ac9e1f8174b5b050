using System;
using System.Text;
namespace Avi.Conversion
{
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
        /// <param name="Extension">拡張子</param>
        /// <param name="fixedSize">true ：固定</param>
        /// <param name="fastTrans">true ：高速転送</param>
        /// <param name="clear">true ：ファイルを一旦消す</param>
        /// <param name="vga">VGA対応（自動リサイズ）</param>
        /// <param name="dspsize">サイズを表示</param>
        /// <param name="extra">追加フラグ</param>
        /// <param name="codec">圧縮コーデック</param>
        /// <param name="options">オプション登録記述文字列</param>
        /// <returns></returns>
        public bool RunCheck(
                bool console,
                string src ,
                string dst ,
                int Width ,
                int Height ,
                string Extension ,
                bool fixedSize ,
                bool fastTrans ,
                bool clear ,
                bool vga ,
                bool dspsize ,
                bool extra ,
                string codec ,
                string options
                           )
        {

            bool Result = true ;

            try {
                AviBuilder hMake = new AviBuilder() ;

                Result = hMake.ProcessSequence(
                            src ,
                            dst ,
                            Width ,
                            Height ,
                            Extension ,
                            fixedSize ,
                            fastTrans ,
                            clear ,
                            vga ,
                            dspsize ,
                            extra ,
                            codec ,
                            options
                                   ) ;

                if ( Result == false)
                {
                    System.Console.WriteLine("") ;
                }
                if ( console )
                {
                    System.IO.File.WriteAllText(
                        "",
                        Result.ToString()
                        ) ;
                }

            } catch (Exception e)
            {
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

                string codec_list = "" ;

                if( this.CheckValue( StringDecoder.DecodeString( "JŌɌ̈́" ) , false ) )
                    codec_list += "" ;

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

                System.Console.WriteLine(
                    StringDecoder.DecodeString( "\u000B" ) + codec_list + StringDecoder.DecodeString( "\u000B" ) + dsp
                                            ) ;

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
        /// <param name="ckd">チェック対象</param>
        /// <param name="dsp">ダイアログ表示？</param>
        /// <returns></returns>
        internal bool CheckValue(string ckd , bool dsp)
        {
            bool ans = true ;

            try
            {
                AviBuilder hMake = new AviBuilder() ;
                ans = hMake.CheckInput( ckd );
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
