/*
 * Renders a preview of video color adjustments on a bitmap. ModifyBitmap copies Inbitmap's pixels
 * into two per-pixel buffers and converts both through MediaUtils.PerformCSC. It then applies hue,
 * brightness, contrast and saturation from m_videoColor, converts the result back and writes it to
 * a new Outbitmap. One buffer keeps the converted input and the other receives the adjusted
 * values, so each pixel is computed from unaltered source values. The buffers live only for one
 * ModifyBitmap call, while video_width and video_height, set by the caller, bound every loop.
 */
using System;
using System.Drawing;
using ServiceLibrary;

namespace GfxUIMetro.Media
{
    public class MediaColor
    {
        public Bitmap Inbitmap;
        public Bitmap Outbitmap;
        /// <summary>
        /// Supplies the slider values and ranges for the adjustment factors; its enabled flag
        /// decides whether any adjustment happens.
        /// </summary>
        public SrvMediaData.videoColor m_videoColor;

        private BitmapColor[,] m_ProcAmpYUVOut;
        private BitmapColor[,] m_TccYUVOut;

        public int video_width;
        public int video_height;
        private double dHue;
        private double dBrightness;
        private double dContrast;
        private double dSaturation;

        public MediaColor()
        {
            m_videoColor = new SrvMediaData.videoColor();
            Inbitmap = null;
            Outbitmap = null;
        }

        /// <summary>
        /// Returns false and leaves Outbitmap untouched when no input is set; otherwise the steps
        /// must run in this order, as each uses the buffers the one before filled. video_width and
        /// video_height must not exceed Inbitmap's size, since GetPixel throws for pixels outside
        /// it.
        /// </summary>
        public bool ModifyBitmap()
        {
            bool btrue = false;

            if (Inbitmap != null)
            {
                AllocMem();
                LoadBitmap();
                UpdateBitmap();
                freeMem();
                btrue = true;

            }
            return btrue;
        }

        private void AllocMem()
        {
            // Outbitmap is replaced on every call, so a previous result is never reused.
            Outbitmap = new Bitmap(video_width ,video_height);
            m_ProcAmpYUVOut = new BitmapColor[video_width ,video_height];
            m_TccYUVOut = new BitmapColor[video_width, video_height];

            for (int i = 0; i < video_width; i++)
            {
                for (int j = 0; j < video_height; j++)
                {
                    m_ProcAmpYUVOut[i, j] = new BitmapColor();
                    m_TccYUVOut[i,j] = new BitmapColor();
                }
            }
        }
        private void freeMem()
        {
            for (int i = 0; i < video_width; i++)
            {
                for (int j = 0; j < video_height; j++)
                {
                    m_ProcAmpYUVOut[i, j] = null;
                    m_TccYUVOut[i, j] = null;
                }
            }
            m_ProcAmpYUVOut = null;
            m_TccYUVOut = null;
        }

        private void LoadBitmap()
        {

            int i = 0;
            int j = 0;

            for (i = 0; i < video_width; i++)
            {
                for (j = 0; j < video_height; j++)
                {
                    Color color = Inbitmap.GetPixel(i, j);
                    // Load the image for modification
                    m_ProcAmpYUVOut[i, j].lR = color.R;
                    m_ProcAmpYUVOut[i, j].lG = color.G;
                    m_ProcAmpYUVOut[i, j].lB = color.B;

                    // Load the image for calculation
                    m_TccYUVOut[i, j].lR = color.R;
                    m_TccYUVOut[i, j].lG = color.G;
                    m_TccYUVOut[i, j].lB = color.B;
                }
            }

            // convert YUV values
            MediaUtils.PerformCSC(m_ProcAmpYUVOut, true);
            // Both buffers are converted with true; CalculateProcAmp then reads lY, lU and lV from
            // the input buffer.
            MediaUtils.PerformCSC(m_TccYUVOut, true);
  
        }

        private void UpdateBitmap()
        {
            CalculateColorPreview();

            // The false call comes before the write-out loop, which reads lR, lG and lB from the
            // adjusted buffer.
            MediaUtils.PerformCSC(m_ProcAmpYUVOut, false);

             int i = 0;
            int j = 0;

            for (i = 0; i < video_width; i++)
            {
                for (j = 0; j < video_height; j++)
                {
                    // Color.FromArgb throws unless each channel is 0 to 255, so the converted
                    // values must stay in that range.
                    Outbitmap.SetPixel(i, j, Color.FromArgb((int)m_ProcAmpYUVOut[i, j].lR, (int)m_ProcAmpYUVOut[i, j].lG, (int)m_ProcAmpYUVOut[i, j].lB));
                }
            }

        }

        private void CalculateColorPreview()
        {
            if (!m_videoColor.cbVideoColor.bEnabled)
            {
                // Inactive Color Panel simply pass through image, skip calculations
                MediaUtils.CopyImage(ref m_ProcAmpYUVOut, ref m_TccYUVOut, video_width, video_height);
                return;
            }

            else
            {
                LoadModifiedYUVValues();
                CalculateProcAmp();
            }
        }


        /// <summary>
        /// Turns each slider value into a filter factor by linear mapping on either side of its
        /// default: hue spans -180 to 180 degrees with 0 at the default, brightness -100 to 100,
        /// and contrast and saturation 0 to 1 below the default and 1 to 10 above it. For example,
        /// contrast with default 50, maximum 100 and value 75 gives 1 + 25 × 9 / 50 = 5.5.
        /// </summary>
        private void LoadModifiedYUVValues()
        {
            double tDelta3 = 0;
            double tDelta4 = 0;
            double diff = 0;

            // Hue normalization
            if (m_videoColor.sdHue.fValue > m_videoColor.sdHue.fDefault)
            {
                tDelta3 = m_videoColor.sdHue.fMax - m_videoColor.sdHue.fDefault;
                tDelta4 = (180 - 0);
                diff = m_videoColor.sdHue.fValue - m_videoColor.sdHue.fDefault;
                dHue = 0 + (diff) * (tDelta4 / tDelta3);
            }
            else if (m_videoColor.sdHue.fValue == m_videoColor.sdHue.fDefault)
            {
                dHue = 0;
            }

            else if (m_videoColor.sdHue.fValue < m_videoColor.sdHue.fDefault)
            {
                tDelta3 = m_videoColor.sdHue.fDefault - m_videoColor.sdHue.fMin;
                tDelta4 = (180 - 0);
                diff = m_videoColor.sdHue.fValue - m_videoColor.sdHue.fMin;
                // At fMin the hue is -180, and at the default it reaches 0, meeting the upper
                // branch.
                dHue = -180 + (diff) * (tDelta4 / tDelta3);
            }

            // prepare the image for Y Filter
            if (m_videoColor.sdBrightness.fValue > 0)
            {
                tDelta3 = (m_videoColor.sdBrightness.fMax - m_videoColor.sdBrightness.fDefault);
                tDelta4 = 100;
                diff = m_videoColor.sdBrightness.fValue - m_videoColor.sdBrightness.fDefault;
                dBrightness = 0 + diff * (tDelta4 / tDelta3);
            }

            else if (m_videoColor.sdBrightness.fValue == 0)
            {

                dBrightness = 0;
            }

            else if (m_videoColor.sdBrightness.fValue < 0)
            {

                tDelta3 = (m_videoColor.sdBrightness.fDefault - m_videoColor.sdBrightness.fMin);
                tDelta4 = 100;
                diff = m_videoColor.sdBrightness.fValue - m_videoColor.sdBrightness.fMin;

                dBrightness = -100 + (diff) * (tDelta4 / tDelta3);

            }


            // prepare video for contrast
            if (m_videoColor.sdContrast.fValue > m_videoColor.sdContrast.fDefault)
            {
                tDelta3 = (m_videoColor.sdContrast.fMax - m_videoColor.sdContrast.fDefault);
                tDelta4 = (10 - 1);
                diff = m_videoColor.sdContrast.fValue - m_videoColor.sdContrast.fDefault;
                dContrast = 1 + diff * (tDelta4 / tDelta3);

            }

            else if (m_videoColor.sdContrast.fValue == m_videoColor.sdContrast.fDefault)
            {
                dContrast = 1;
            }

            else if (m_videoColor.sdContrast.fValue < m_videoColor.sdContrast.fDefault)
            {
                tDelta3 = (m_videoColor.sdContrast.fDefault - m_videoColor.sdContrast.fMin);
                tDelta4 = 1;
                diff = m_videoColor.sdContrast.fValue - m_videoColor.sdContrast.fMin;

                // At fMin the factor is 0, so CalculateProcAmp sets every luma to 16 plus the
                // brightness offset.
                dContrast = 0 + diff * (tDelta4 / tDelta3);
            }

            // prepare video for Saturation Filter
            if (m_videoColor.sdSaturation.fValue > m_videoColor.sdSaturation.fDefault)
            {
                tDelta3 = (m_videoColor.sdSaturation.fMax - m_videoColor.sdSaturation.fDefault);
                tDelta4 = (10 - 1);
                diff = m_videoColor.sdSaturation.fValue - m_videoColor.sdSaturation.fDefault;

                dSaturation = 1 + diff * (tDelta4 / tDelta3);
            }

            else if (m_videoColor.sdSaturation.fValue == m_videoColor.sdSaturation.fDefault)
            {
                dSaturation = 1;
            }

            else if (m_videoColor.sdSaturation.fValue < m_videoColor.sdSaturation.fDefault)
            {
                tDelta3 = (m_videoColor.sdSaturation.fDefault - m_videoColor.sdSaturation.fMin);
                tDelta4 = (1 - 0);
                diff = m_videoColor.sdSaturation.fValue - m_videoColor.sdSaturation.fMin;

                dSaturation = 0 + diff * (tDelta4 / tDelta3);
            }



        }

        /// <summary>
        /// Applies the factors per pixel, reading the input buffer and writing the output one. Luma
        /// becomes Y × c + 16 − 16c + b, so Y 116 with contrast 2 and brightness 0 gives 216.
        /// Chroma is scaled by contrast times saturation and rotated by the hue angle about 128, so
        /// at hue 0 U becomes (U − 128) × c × s + 128.
        /// </summary>
        private void CalculateProcAmp()
        {
            int i = 0;
            int j = 0;

            double dDesiredLum = 0;
            double dDesiredU1 = 0;
            double dDesiredV1 = 0;

            // Converts hue from degrees to radians.
            double dHueRad = ((dHue * 3.142) / 180.0);

            for (i = 0; i < video_width; i++)
            {
                for (j = 0; j < video_height; j++)
                {
                    //ProcAmp Output
                    double step1 = dContrast;
                    double desiredLum = ((16 - (16 * dContrast)) +
                                           dBrightness);
                    dDesiredLum = (m_TccYUVOut[i, j].lY * step1) + desiredLum;
                    // Casting to long drops the fraction, so 215.9 is stored as 215.
                    m_ProcAmpYUVOut[i, j].lY = (long)dDesiredLum;
                    double computedU =
                                         (System.Math.Cos(dHueRad) * dContrast * dSaturation);
                    double computedV =
                                           (System.Math.Sin(dHueRad) * dContrast * dSaturation);
                    double desiredU =
                                          (128 * (1 - computedU - computedV));
                    dDesiredU1 = ((m_TccYUVOut[i, j].lU * computedU) +
                                       (m_TccYUVOut[i, j].lV * computedV) + desiredU);
                    m_ProcAmpYUVOut[i, j].lU = (long)dDesiredU1;
                    double desiredV = (128 *
                                          (1 - computedU + computedV));
                    // V uses the input U; reading from the output buffer here would pick up the U
                    // written just above.
                    dDesiredV1 = ((m_TccYUVOut[i, j].lV * computedU) -
                                       (m_TccYUVOut[i, j].lU * computedV) + desiredV);
                    m_ProcAmpYUVOut[i, j].lV = (long)dDesiredV1;

                }
            }
        }
    }
}
