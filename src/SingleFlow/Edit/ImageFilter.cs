/*
 * Static bitmap helpers for cropping, rotating, flipping and scaling. Crop, Rotate and Scale
 * return new bitmaps, while the two flips change the bitmap passed in. Scale works directly on
 * locked 24-bit pixel memory and resamples by bilinear interpolation.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace SelneTro.Bridge.SingleFlow.Edit
{
    public class ImageFilter
    {
        /// <summary>
        /// 截取图片
        /// </summary>
        /// <param name="source"></param>
        /// <param name="cropRect"></param>
        /// <returns></returns>
        public static Bitmap Crop(Bitmap source, Rectangle cropRect)
        {
            // The target keeps the source pixel format. It is cleared to black, so any part of
            // cropRect that lies outside the source stays black.
            var target = new Bitmap(cropRect.Width, cropRect.Height, source.PixelFormat);
            var targetRect = new RectangleF(0, 0, cropRect.Width, cropRect.Height);

            using (var g = Graphics.FromImage(target))
            {
                g.Clear(Color.Black);
                // Copies the cropRect region of the source to the target's origin, one pixel to
                // one pixel.
                g.DrawImage(source, targetRect, cropRect, GraphicsUnit.Pixel);
                g.Save();
            }
            return target;
        }

        /// <summary>
        /// 旋转图片
        /// </summary>
        /// <param name="source"></param>
        /// <param name="angle"></param>
        /// <returns></returns>
        public static Bitmap Rotate(Bitmap source, float angle)
        {
            // Half the width and height give the centre. Translating there, rotating, and
            // translating back turns the image about its centre.
            float width = source.Width / 2f;
            float height = source.Height / 2f;
            Rectangle rect = new Rectangle(0, 0, source.Width, source.Height);
            // The canvas keeps the source size, so rotated corners are clipped. Example: a 200x100
            // image turned 90 degrees spans 100 wide and 200 tall around the centre. It loses 50
            // rows at the top and bottom and leaves 50 columns on each side at the new bitmap's
            // initial pixels.
            var target = new Bitmap(source.Width, source.Height, source.PixelFormat);
            target.SetResolution(source.HorizontalResolution, source.VerticalResolution);

            using (var g = Graphics.FromImage(target))
            {
                g.TranslateTransform(width, height);
                g.RotateTransform(angle);
                g.TranslateTransform(-width, -height);
                g.DrawImage(source, rect);
                g.Save();
            }
            return target;
        }

        /// <summary>
        /// 水平翻转图像
        /// </summary>
        /// <param name="source"></param>
        public static void FlipH(Bitmap source)
        {
            source.RotateFlip(RotateFlipType.RotateNoneFlipX);
        }

        /// <summary>
        /// 垂直翻转图像
        /// </summary>
        /// <param name="source"></param>
        public static void FlipV(Bitmap source)
        {
            // Rotating 180 degrees and then flipping horizontally is the same as a vertical flip.
            source.RotateFlip(RotateFlipType.Rotate180FlipX);
        }

        /// <summary>
        /// 缩放图片
        /// </summary>
        /// <param name="srcBmp"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        public static unsafe Bitmap Scale(Bitmap srcBmp, Size size)
        {
            int dstWidth = size.Width;
            int dstHeight = size.Height;
            // The destination uses Bitmap's default pixel format. Both bitmaps are locked as
            // Format24bppRgb, so the loop sees three bytes per pixel on each side.
            Bitmap dstBmp = new Bitmap(dstWidth, dstHeight);
            BitmapData srcData = srcBmp.LockBits(
                new Rectangle(0, 0, srcBmp.Width, srcBmp.Height),
                ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            BitmapData dstData = dstBmp.LockBits(
                new Rectangle(0, 0, dstBmp.Width, dstBmp.Height),
                ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);

            int srcWidth = srcData.Width;
            int srcHeight = srcData.Height;
            // This is 3, because srcData was locked as Format24bppRgb.
            int srcPixelBytes = Image.GetPixelFormatSize(srcData.PixelFormat) / 8;
            int srcStride = srcData.Stride;
            // Counts the padding bytes at the end of each destination row, since GDI+ rounds the
            // stride up to a multiple of four bytes. Example: a width of 2 gives 6 pixel bytes and
            // a stride of 8, so the offset is 2.
            int dstOffset = dstData.Stride - srcPixelBytes * dstWidth;
            // Maps destination coordinates back onto the source. Example: scaling 3 columns down
            // to 2 gives a factor of 1.5, so x=1 samples at 1.5, between columns 1 and 2, with an
            // xDiff of 0.5 weighting them equally.
            double xFactor = (double)srcWidth / dstWidth;
            double yFactor = (double)srcHeight / dstHeight;

            byte* pSrc = (byte*)srcData.Scan0.ToPointer();
            byte* pDst = (byte*)dstData.Scan0.ToPointer();
            int xVal, yVal;
            double xDiff, xDiffV, yDiff, yDiffV;
            int srcImageHeightIndex = srcHeight - 1;
            int srcImageWidthIndex = srcWidth - 1;
            for (int y = 0; y < dstHeight; y++)
            {
                double ySrc = y * yFactor;
                yVal = (int)ySrc;
                // On the last source row the second row stays the same row, so reads stay inside
                // the image; columns are clamped the same way below.
                var yFloorIndex = yVal == srcImageHeightIndex ? yVal : yVal + 1;
                yDiff = ySrc - yVal;
                yDiffV = 1 - yDiff;
                byte* pSrcLine = pSrc + yVal * srcStride;
                byte* pSrcLineCeiling = pSrc + yFloorIndex * srcStride;
                for (int x = 0; x < dstWidth; x++)
                {
                    double xSrc = x * xFactor;
                    xVal = (int)xSrc;
                    var xFloorIndex = xVal == srcImageWidthIndex ? xVal : xVal + 1;
                    xDiff = xSrc - xVal;
                    xDiffV = 1 - xDiff;
                    var pSrcLeft = pSrcLine + xVal * srcPixelBytes;
                    var pSrcRight = pSrcLine + xFloorIndex * srcPixelBytes;
                    var pSrcLeftCeiling = pSrcLineCeiling + xVal * srcPixelBytes;
                    var pSrcRightCeiling = pSrcLineCeiling + xFloorIndex * srcPixelBytes;
                    for (int i = 0; i < srcPixelBytes; i++)
                    {
                        *pDst = (byte)(yDiffV * (xDiffV * *pSrcLeft + xDiff * *pSrcRight)
                            + yDiff * (xDiffV * *pSrcLeftCeiling + xDiff * *pSrcRightCeiling));
                        pDst++;
                        pSrcLeft++;
                        pSrcRight++;
                        pSrcLeftCeiling++;
                        pSrcRightCeiling++;
                    }
                }
                // Skips the row padding to reach the start of the next destination row; source
                // rows are addressed through srcStride instead.
                pDst += dstOffset;
            }

            srcBmp.UnlockBits(srcData);
            dstBmp.UnlockBits(dstData);

            return dstBmp;
        }
    }
}
