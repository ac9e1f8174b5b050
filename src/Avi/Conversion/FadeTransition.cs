/*
 * Produces the frames of a transition from one bitmap to another, either as a crossfade computed
 * pixel by pixel or as scroll and diagonal-slide effects painted with GDI+. Callers assign
 * FirstImage and SecondImage, set FrameCount (which allocates the shared frames array), run
 * BuildCrossfadeFrames or RenderTransition, and then read each frame with GetFrame. Each builder
 * draws into its own working bitmap, stores a clone of it in each slot and disposes the working
 * copy at the end, so the stored frames outlive it. The crossfade walks both images with the first
 * image's dimensions, so the two need the same size.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using ImageProcessing;

namespace Avi.Conversion
{
    // ビットマップ合成描画用クラス
    internal class FadeTransition
    {
        // パブリックメソッド
        // アクセサメソッド
        public Image FirstImage      // 合成元イメージセット
        {
            // A non-Bitmap Image throws InvalidCastException here; a null is stored as is.
            set { firstBitmap = (Bitmap)value ; }
            get { return firstBitmap ; }
        }

        public Image SecondImage     // 合成先イメージセット
        {
            set { secondBitmap = (Bitmap)value ; }
            get { return secondBitmap ; }
        }

        public int FrameCount      // 転送コマ数
        {
            set
            {
                frameCount = value ;
                // Setting the count replaces the array with empty slots and discards earlier
                // frames, so it must be set before building and not between building and reading.
                frames = new Image[ frameCount ] ;
            }
            get { return frameCount ; }
        }

        public Image GetFrame(int i)
        {
            // An index past the last slot yields a fresh copy of the first image instead of
            // throwing; a negative index still reaches the array access and throws
            // IndexOutOfRangeException. Before any build the slots hold null.
            if( i > frames.GetUpperBound( 0 ) ) return (Image)firstBitmap.Clone() ;

            return frames[ i ] ;
        }

        // 合成ビットマップ生成
        public unsafe bool BuildCrossfadeFrames()
        {
            // The copy of the first image is the same-sized output buffer; each blended frame is
            // written into it and then cloned.
            Bitmap backImg = new Bitmap(firstBitmap) ;
            // Locking in Format24bppRgb gives three bytes per pixel in blue, green, red order;
            // both sources stay locked until every frame is done.
            BitmapData firstData = firstBitmap.LockBits(new Rectangle(0, 0, firstBitmap.Width, firstBitmap.Height),
                ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb );
            // The loops walk this buffer with the first image's width, height and row padding, so
            // the second image must have the same size.
            BitmapData secondData = secondBitmap.LockBits(new Rectangle(0, 0, secondBitmap.Width, secondBitmap.Height),
                ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb );

            BitmapData blendData = backImg.LockBits(
                new Rectangle(0, 0, firstBitmap.Width, firstBitmap.Height),
                ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb );


            // Weight is the first image's share out of 255, so the first frame is entirely the
            // first image.
            int weight = 255 ;
            // The per-frame drop spreads 255 over the frames; for 10 frames, 255/10 = 25.5, which
            // Math.Round takes to the even 26.
            int step = (int)Math.Round((double)weight / frameCount );   // 色抜き量
            int stride = firstData.Stride ;
            byte* srcptr0, srcptr1, resultptr ;
            // Padding bytes after each row, since Stride is rounded up to a multiple of four;
            // width 5 gives 15 pixel bytes, stride 16 and offset 1. The same value advances all
            // three buffers.
            int offset = stride - firstBitmap.Width * 3 ;
            int i ;

            // Each pass blends the whole image at the current weight; the three pointers restart
            // at Scan0, so every frame reads the unchanged sources.
            for (i = 0; i < frameCount; i++)
            {
                // 1コマ分を合成
                srcptr0 = (byte*)firstData.Scan0 ;
                srcptr1 = (byte*)secondData.Scan0 ;
                resultptr = (byte*)blendData.Scan0 ;

                int j, k ;
                int b0, b1, b2, r0, r1, r2 ;
                int rr, rg, rb ;

                for (j = 0; j < firstBitmap.Height; j++)
                {
                    for (k = 0; k < firstBitmap.Width; k++)
                    {
                        // 一画素づつアクセス
                        b0 = *srcptr0++ ; // Blue
                        b1 = *srcptr0++ ; // Green
                        // The pointer is not advanced past red here; the increments after the
                        // write move both source pointers on to the next pixel.
                        b2 = *srcptr0 ; // Red

                        r0 = *srcptr1++ ; // Blue
                        r1 = *srcptr1++ ; // Green
                        r2 = *srcptr1 ; // Red

                        // Integer weighted average that truncates and stays within 0 to 255; with
                        // weight 128, first red 200 and second red 0, 200*128/255 gives 100.
                        rr = (b2 * weight + (255 - weight) * r2) / 255 ;
                        rg = (b1 * weight + (255 - weight) * r1) / 255 ;
                        rb = (b0 * weight + (255 - weight) * r0) / 255 ;

                        *resultptr++ = (byte)rb ; // Blue
                        *resultptr++ = (byte)rg ; // Green
                        *resultptr++ = (byte)rr ; // Red

                        // These complete the three-byte step for the sources, whose red byte was
                        // read in place; the result pointer has already moved by three.
                        srcptr0++ ;
                        srcptr1++ ;

                    }

                    // Skipping the row padding lands each pointer on the first pixel of the next
                    // row.
                    srcptr0 += offset ;
                    srcptr1 += offset ;
                    resultptr += offset ;

                }

                // GDI+ rejects operations on a bitmap while its bits are locked, so the buffer is
                // unlocked before cloning and locked again just after for the next pass.
                backImg.UnlockBits(blendData) ;
                frames[ i ] = (Image)backImg.Clone() ; // 合成イメージコピー

                blendData = backImg.LockBits(
                    new Rectangle(0, 0, firstBitmap.Width, firstBitmap.Height),
                ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb );

                // Weight falls by the step and is clamped at zero, so rounding never drives it
                // negative.
                weight = Math.Max( weight - step , 0 ) ;
                // On the next-to-last pass the weight is forced to zero so the final frame is
                // purely the second image; with 10 frames and step 26 it would otherwise be 21.
                if (i == FrameCount - 2) weight = 0 ;
            }

            // The sources are unlocked only after the last frame; the working bitmap is then
            // disposed while the stored clones remain.
            firstBitmap.UnlockBits(firstData) ;

            secondBitmap.UnlockBits(secondData) ;

            backImg.UnlockBits(blendData) ;
            backImg.Dispose() ;

            // Returns true whenever the method finishes without an exception.
            return true ;

        }

// ビットマップ転送メソッド 上から下へ（down=true）・下から上へ（down=false）
private bool ScrollVertical(bool down)
        {

            // Working canvas sized to the first image; it is cleared once before the loop, so each
            // frame is painted over the previous one.
            Bitmap backImg = new Bitmap(firstBitmap.Width,firstBitmap.Height);
            Graphics g = Graphics.FromImage(backImg);
            // Pixel shift per frame, spread over frameCount - 1 steps because the last frame is
            // drawn separately; 480 rows over 5 frames gives 120.
            float offsetY = (float)firstBitmap.Height / (frameCount - 1);

            g.Clear( Color.Transparent ) ;

            // The float counter feeds the offset products directly and is cast back to int for the
            // slot index.
            for (float i = 0; i < frameCount - 1; i++)
            {
                // With down, the first image's source window starts i*offsetY rows lower, so its
                // content moves up, while the second image's top edge sits at Height - i*offsetY
                // and rises from the bottom; at i = 1 in the example that edge is at 360.
                if( down )
                {
                    // 上から下へ
                    g.DrawImage(firstBitmap,
                        new Rectangle(0, 0, firstBitmap.Width, firstBitmap.Height),
                        0, (int)(i * offsetY), firstBitmap.Width, firstBitmap.Height,
                        GraphicsUnit.Pixel ) ;
                    g.DrawImage(secondBitmap,
                        new Rectangle(0, (int)(secondBitmap.Height - i * offsetY), secondBitmap.Width, secondBitmap.Height),
                        0, 0, secondBitmap.Width, secondBitmap.Height,
                        GraphicsUnit.Pixel ) ;
                }
                else
                {
                    // 下から上へ
                    g.DrawImage(secondBitmap,
                        new Rectangle(0, 0, firstBitmap.Width, firstBitmap.Height),
                        0, (int)(firstBitmap.Height - i * offsetY), firstBitmap.Width, firstBitmap.Height,
                        GraphicsUnit.Pixel ) ;
                    // Otherwise the second image is taken from source row Height - i*offsetY and
                    // drawn at the top, and the first image is drawn with its top at i*offsetY,
                    // moving down as i grows.
                    g.DrawImage(firstBitmap,
                        new Rectangle(0, (int)(i * offsetY), secondBitmap.Width, secondBitmap.Height),
                        0, 0, secondBitmap.Width, secondBitmap.Height,
                        GraphicsUnit.Pixel ) ;
                }
                // Each slot gets its own clone because the canvas keeps changing.
                frames[ (int)i ] = (Image)backImg.Clone() ;

            }

            // The last slot is the second image drawn over the whole canvas, so the sequence ends
            // on it whatever the step rounding.
            g.DrawImage( secondBitmap ,
                        new Rectangle(0, 0, firstBitmap.Width, firstBitmap.Height),
                        0, 0, firstBitmap.Width, firstBitmap.Height,
                        GraphicsUnit.Pixel ) ;
            frames[ frameCount - 1 ] = (Image)backImg.Clone() ;
            g.Dispose() ;
            backImg.Dispose() ;

            return true ;

        }


        // ビットマップ転送メソッド 左から右へ（right=true）・右から左へ（right=false）
        private bool ScrollHorizontal(bool right)
        {

            // Same canvas scheme as the vertical scroll, moving columns instead of rows.
            Bitmap backImg = new Bitmap( firstBitmap.Width, firstBitmap.Height ) ;
            Graphics g = Graphics.FromImage( backImg ) ;
            // Column shift per frame; 640 columns over 9 frames gives 80.
            float offsetX = (float)firstBitmap.Width / ( frameCount - 1 ) ;

            g.Clear( Color.Transparent ) ;

            for (int i = 0; i < frameCount - 1; i++)
            {
                // With right, the first image's source window starts i*offsetX columns further
                // right, so its content shifts left, and the second image enters from the right
                // edge at Width - i*offsetX.
                if ( right )
                {
                    // 左から右へ
                    g.DrawImage( firstBitmap ,
                        new Rectangle( 0, 0, firstBitmap.Width, firstBitmap.Height ) ,
                        i * offsetX , 0 , firstBitmap.Width , firstBitmap.Height ,
                        GraphicsUnit.Pixel ) ;
                    g.DrawImage( secondBitmap ,
                        new Rectangle( (int)( secondBitmap.Width - i * offsetX ) , 0 , secondBitmap.Width , secondBitmap.Height ) ,
                        0 , 0 , secondBitmap.Width , secondBitmap.Height ,
                        GraphicsUnit.Pixel ) ;
                }
                else
                {
                    // 右から左へ
                    g.DrawImage( secondBitmap ,
                        new Rectangle( 0, 0, firstBitmap.Width, firstBitmap.Height ) ,
                        firstBitmap.Width - i * offsetX , 0 , firstBitmap.Width , firstBitmap.Height ,
                        GraphicsUnit.Pixel ) ;
                    // Otherwise the second image is taken from source column Width - i*offsetX and
                    // drawn at the left, and the first image is drawn to its right starting at
                    // i*offsetX.
                    g.DrawImage( firstBitmap ,
                        new Rectangle( (int)( i * offsetX ) , 0 , secondBitmap.Width , secondBitmap.Height ) ,
                        0 , 0 , secondBitmap.Width , secondBitmap.Height ,
                        GraphicsUnit.Pixel ) ;
                }
                frames[ i ] = (Image)backImg.Clone() ;

            }

            // The final slot shows the second image alone.
            g.DrawImage( secondBitmap ,
                        new Rectangle( 0 , 0 , firstBitmap.Width , firstBitmap.Height ) ,
                        0 , 0 , firstBitmap.Width , firstBitmap.Height ,
                        GraphicsUnit.Pixel ) ;
            frames[ frameCount - 1 ] = (Image)backImg.Clone() ;
            g.Dispose() ;
            backImg.Dispose() ;

            return true ;
        }

        // ビットマップ転送メソッド 斜め転送
        private bool SlideDiagonal( TransitionKind type )
        {

            Bitmap backImg = new Bitmap( firstBitmap.Width, firstBitmap.Height ) ;
            Graphics g = Graphics.FromImage( backImg ) ;
            // Both axes advance together so the second image travels along the diagonal; 640 by
            // 480 over 5 frames gives steps of 160 and 120.
            float offsetX = (float)firstBitmap.Width / ( frameCount - 1 ) ;
            float offsetY = (float)firstBitmap.Height / ( frameCount - 1 ) ;

            g.Clear( Color.Transparent ) ;

            for (int i = 0; i < frameCount - 1; i++)
            {
                // The first image is redrawn in full every frame, so nothing of the previous slide
                // position remains under the moving image.
                g.DrawImage( firstBitmap ,
                    new Rectangle( 0 , 0 , firstBitmap.Width , firstBitmap.Height ) ,
                    0 , 0 , firstBitmap.Width , firstBitmap.Height ,
                    GraphicsUnit.Pixel ) ;

                // Each case starts the second image one full image away from the canvas and moves
                // its top-left corner toward (0,0) by i steps; SlideRight at i = 2 in the example
                // puts it at (320, 240).
                switch ( type )
                {
                case TransitionKind.SlideLeft:     // 左から上
                        // Enters from the left and below: x starts at -Width, y at Height.
                        g.DrawImage( secondBitmap ,
                            new Rectangle( (int)( i * offsetX - secondBitmap.Width ) , (int)( secondBitmap.Height - i * offsetY ) , secondBitmap.Width , secondBitmap.Height ) ,
                            0 , 0 , secondBitmap.Width , secondBitmap.Height ,
                            GraphicsUnit.Pixel ) ;
                        break;
                case TransitionKind.SlideRight:    // 右から上
                        // Enters from the right and below.
                        g.DrawImage( secondBitmap ,
                            new Rectangle( (int)( secondBitmap.Width - i * offsetX ) , (int)( secondBitmap.Height - i * offsetY ) , secondBitmap.Width , secondBitmap.Height ) ,
                            0 , 0 , secondBitmap.Width , secondBitmap.Height ,
                            GraphicsUnit.Pixel ) ;
                        break;
                case TransitionKind.SlideUp:  // 左から下
                        // Enters from the left and above.
                        g.DrawImage( secondBitmap ,
                            new Rectangle( (int)( i * offsetX - secondBitmap.Width ) , (int)( i * offsetY - secondBitmap.Height ) , secondBitmap.Width , secondBitmap.Height ) ,
                            0 , 0 , secondBitmap.Width , secondBitmap.Height ,
                            GraphicsUnit.Pixel ) ;
                        break;
                case TransitionKind.SlideDown: // 右から下
                        // Enters from the right and above.
                        g.DrawImage( secondBitmap ,
                            new Rectangle( (int)( secondBitmap.Width - i * offsetX ) , (int)( i * offsetY - secondBitmap.Height ) , secondBitmap.Width , secondBitmap.Height ) ,
                            0 , 0 , secondBitmap.Width , secondBitmap.Height ,
                            GraphicsUnit.Pixel ) ;
                        break;
                // Any other kind leaves only the first image, so every slot but the last shows it.
                default :
                        break;
                }

                frames[ i ] = (Image)backImg.Clone() ;
            }

            // The last slot is the second image alone.
            g.DrawImage( secondBitmap ,
                    new Rectangle( 0 , 0 , firstBitmap.Width , firstBitmap.Height ) ,
                    0 , 0 , firstBitmap.Width , firstBitmap.Height ,
                    GraphicsUnit.Pixel ) ;
            frames[ frameCount - 1 ] = (Image)backImg.Clone() ;
            g.Dispose() ;
            backImg.Dispose() ;

            return true ;

        }

        // 転送チェック＆メソッド分岐
        public bool RenderTransition( TransitionKind type )
        {
            // Dispatches each kind to the matching builder; the crossfade is not reached from here
            // and is built through BuildCrossfadeFrames. An unlisted kind leaves the frames array
            // untouched, and the result is true either way because the builders' return values are
            // ignored.
            switch ( type )
            {
            case TransitionKind.VerticalDown:          // 上から下へスクロール
                ScrollVertical( true ) ;
                break ;
            case TransitionKind.SlideRight:    // 右下斜め上転送
                SlideDiagonal( type ) ;
                break ;
            case TransitionKind.SlideDown: // 右上斜め下転送
                SlideDiagonal( type ) ;
                break ;
            case TransitionKind.SlideUp:  // 左上斜め下転送
                SlideDiagonal( type ) ;
                break ;
            case TransitionKind.SlideLeft:     // 左下斜め上転送
                SlideDiagonal( type ) ;
                break ;
            case TransitionKind.HorizontalRight:     // 左から右へスクロール
                ScrollHorizontal( true ) ;
                break ;
            case TransitionKind.HorizontalLeft:     // 右から左へスクロール
                ScrollHorizontal( false ) ;
                break ;
            case TransitionKind.VerticalUp:       // 下から上へスクロール
                ScrollVertical( false ) ;
                break ;
            default :
                break ;
            }

            return true ;

        }
        /// <summary>
        /// Set through FirstImage; the start of every transition and the size of every frame.
        /// </summary>
        Bitmap firstBitmap ;             // 元画像
        Bitmap secondBitmap ;            // 合成先画像
        /// <summary>
        /// Filled by the builders with one cloned Image per slot, and reallocated whenever
        /// FrameCount is set.
        /// </summary>
        Image [] frames ;                // 作成済みイメージ配列
        /// <summary>
        /// Every builder fills slots 0 through frameCount - 1.
        /// </summary>
        int frameCount ;                 // 作成コマ数

    }

}
