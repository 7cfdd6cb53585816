/*
 * Integer and fixed-point arithmetic for the video preview, ending in an in-place conversion
 * between the RGB and YUV channels of a BitmapColor grid. All state is static and shared. The
 * first IP_Division10bit call builds g_DivTable, and later calls reuse it. SetWidthAndHeight must
 * run before PerformCSC, which walks exactly video_width columns and video_height rows. Grids are
 * indexed [x, y] in both CopyImage and PerformCSC, with the first index running across the width.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace GfxUIMetro.Media
{
    class MediaUtils
    {
        public enum eTab { COLOR, QUALITY, SCALING };

        public enum eImage { LIVEPREVIEW, LIVEPREVIEW2, LIVEPREVIEW3, NOISED_LIVEPREVIEW, NOISED_LIVEPREVIEW2, NOISED_LIVEPREVIEW3, NLAS, NLAS2, NLAS3 };

        /// <summary>
        /// The reciprocal table has 2^9 = 512 entries of 14-bit fixed-point values. It is built
        /// only once, so these must not change after the first division, or the shifts in
        /// IP_Division10bit stop matching the table.
        /// </summary>
        public static int DIV_TABLE_SIZE_BITS = 9;
        public static int DIV_TABLE_PREC_BITS = 14;
        /// <summary>
        /// Set only by InitDivTable; IP_Division10bit checks it to allocate and fill g_DivTable on
        /// first use.
        /// </summary>
        public static Boolean g_IsDivTableInit = false;

        /// <summary>
        /// 		// Round-off to nearest integer
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        static public double round(double x)
        {
            // Adds one half and floors, so halves round upward: 2.5 gives 3 and -2.5 gives -2.
            return Math.Floor(x + 0.5);
        }

        /// <summary>
        /// Alpha blending the two values and rounding them up
        /// </summary>
        static public int IP_AlphaBlendRound(int a, int b, int alpha, uint num_bits)
        {
            // shft is the largest alpha for num_bits bits, 255 for 8 bits. Full alpha returns a
            // exactly because the rounded formula would fall short: a = 255, b = 0, alpha = 255
            // gives (65025 + 128) >> 8 = 254.
            int shft = (1 << (int)num_bits) - 1;
            if (alpha == shft)
            {
                return a;
            }
            else
            {
                // Computes b + alpha * (a - b) / 2^num_bits, adding 2^(num_bits - 1) before the
                // shift to round to nearest. With num_bits 8, a = 200, b = 100 and alpha = 128
                // give (12800 + 128) >> 8 = 50, so the result is 150.
                return (b + (((alpha * (a - b)) + (1 << ((int)num_bits - 1))) >> (int)num_bits));
            }
        }

        /// <summary>
        /// Find the most significant bit of an unsigned long.  That is, finds the
        /// index such that 2^i <= x < 2^(i+1).  If x == 0 then i = 0.
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        static public int IP_FindMsbIndex(int x)
        {
            if (x == 0)
            {
                return 0;
            }

            int i;
            int start = 0;
            int end = 32;

            // A binary search to find the msb index i such that 2^i <= n <
            // 2^(i+1).
            // Entries in start and end always maintain their invariant check.
            i = start + end >> 1;// (2 >> 1 =1, for number = 2
            // The first i is (start + end) >> 1 = 16, because + binds tighter than >>. Each pass
            // halves the range 0 to 32 until x >> i is exactly 1.
            while (end > start)
            {
                // temp above 1 means a set bit lies above i, so the search moves up. temp of 0
                // means no set bit at i or above, so it moves down. temp of exactly 1 means bit i
                // is the highest set bit.
                int temp = x >> i; //2>> 1 = 1, end temp will 1 for number =2

                if (temp > 1)
                {
                    start = i;
                }
                else if (temp == 0)
                {
                    end = i;
                }
                else
                {
                    break;
                }

                i = (end + start) >> 1;// (2 >> 1 =1, for number = 2
            }

            // Returns the bit length, floor(log2 x) + 1, rather than i itself: 1 gives 1, 2 and 3
            // give 2, and 512 gives 10. IP_Division10bit relies on this count and only passes
            // positive values.
            return i + 1;// returns 2
        }

        /// <summary>
        /// / Division with integer arithmetic
        /// </summary>
        /// <param name="nom">input value</param>
        /// <param name="denom">input denominator</param>
        /// <param name="outBitPrec">output bit precision</param>
        /// <returns></returns>
        static public int IP_Division10bit(int nom, int denom, int outBitPrec)
        {
            if (denom == 0)
            {
                return 0;
            }

            if (!g_IsDivTableInit)
            {
                // The array must exist before InitDivTable runs, because that method only writes
                // into g_DivTable. A direct call to InitDivTable needs the same allocation first.
                g_DivTable = new int[1 << DIV_TABLE_SIZE_BITS];
                InitDivTable();
            }

            // Signs are stripped here and reapplied at the end. Rounding therefore works on
            // magnitudes, so -256 / 512 gives exactly the negative of 256 / 512.
            int opSign;
            if (nom < 0)
            {
                opSign = -1;
                nom = -nom;
            }
            else
            {
                opSign = 1;
            }

            int denomSign;
            if (denom < 0)
            {
                denomSign = -1;
                denom = -denom;
            }
            else
            {
                denomSign = 1;
            }


            int denomLog2 = IP_FindMsbIndex(denom); //512 --> 10
            // Let L be the bit length of denom; idx is the part below its top bit, from 0 to
            // 2^(L-1) - 1. shft rescales idx to a 9-bit table index, shifting left for L below 10
            // and right for L above 10. The normalised denominator denom / 2^(L-1) then becomes
            // about 1 + idx_ / 512.
            int idx = denom - (1 << (denomLog2 - 1));// 512 - 512
            int shft = 1 + DIV_TABLE_SIZE_BITS - denomLog2;// 1 + 9 - 10 = 0

            int idx_;
            if (shft >= 0)
            {
                idx_ = (idx << shft);//  
            }
            else
            {
                idx_ = (idx >> (-shft));
            }
            // Holds about 2^14 * 2^(L-1) / denom, the reciprocal of the normalised denominator.
            int iNormDenomInv = g_DivTable[idx_];

            int rShift = (denomLog2 - 1) + (DIV_TABLE_PREC_BITS - outBitPrec);// 9 + (14-10)
            int rShiftHalf = (1 << rShift) >> 1;
            // Parsed as (nom * iNormDenomInv + rShiftHalf) >> rShift, which rounds nom / denom to
            // outBitPrec fraction bits. For 256 / 512 with outBitPrec 10: table value 16383,
            // rShift 13, so (4194048 + 4096) >> 13 = 512, which is one half. nom times 16383 must
            // fit in an int.
            int product = nom * iNormDenomInv + rShiftHalf >> rShift;

            return opSign * denomSign * product;

        }

        /// <summary>
        ///   Fills the table of inverses for std::IP_Division() calculation.
        /// </summary>
        static public void InitDivTable()
        {
            int size = 1 << DIV_TABLE_SIZE_BITS;
            double dTwoPowerDivTableSizeBits = size;
            double dTwoPowerDivTablePrecBits = 1 << DIV_TABLE_PREC_BITS;
            int PrecisionVal = (1 << DIV_TABLE_PREC_BITS) - 1;

            for (int i = 0; i < size; ++i)
            {
                // Entry i is round(2^14 * 512 / (512 + i)). Entry 511 is 8200, and entry 0 would
                // be 16384, so it is cut to 16383 below to keep every entry within 14 bits.
                g_DivTable[i] = (int)(0.5 + dTwoPowerDivTablePrecBits * dTwoPowerDivTableSizeBits / (dTwoPowerDivTableSizeBits + i));

                if (g_DivTable[i] > PrecisionVal)
                {
                    g_DivTable[i] = PrecisionVal;
                }
            }
            
            g_IsDivTableInit = true;
        }

        /// <summary>
        /// Find the most significant bit of an unsigned long.  That is, finds the
        /// index such that 2^i <= x < 2^(i+1).  If x == 0 then i = 0.
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        private int IP_FindMsbIndex(uint x)
        {
            if (x == 0)
            {
                return 0;
            }

            uint i;
            uint start = 0;
            uint end = 32;

            // A binary search to find the msb index i such that 2^i <= n <
            // 2^(i+1).
            // Entries in start and end always maintain their invariant check.
            i = start + end >> 1;// (2 >> 1 =1, for number = 2
            while (end > start)
            {
                // Same search as the int overload, on an unsigned value; the shift count must be
                // an int, hence the cast.
                uint temp = x >> (int)i; //2>> 1 = 1, end temp will 1 for number =2

                if (temp > 1)
                {
                    start = i;
                }
                else if (temp == 0)
                {
                    end = i;
                }
                else
                {
                    break;
                }

                i = (end + start) >> 1;// (2 >> 1 =1, for number = 2
            }

            return (int)i + 1;// returns 2
        }

        static public int CLIP_VAL(int val, int _min_, int _max_)
        {
            if (val < _min_)
                return _min_;
            else if (val > _max_)
                return _max_;
            else
                return val;
        }

        static public int ONE_SHIFT(int x)
        {
            return (1 << (x));
        }

        static public int MAX_BITS_VALUE(int x)
        {
            return (ONE_SHIFT(x) - 1);
        }

        static public int video_width = 0;
        static public int video_height = 0;

        static public int[] g_DivTable;
        static public void CopyImage(ref BitmapColor[,] Dest, ref BitmapColor[,] Source, int width, int height)
        {
            if ((width == 0) || (height == 0) || (Source == null) || (Dest == null))
                return;
            int iRowNumber = 0;
            int iColNumber = 0;
            for (iRowNumber = 0; iRowNumber < width; iRowNumber++)
            {
                for (iColNumber = 0; iColNumber < height; iColNumber++)
                {
                    Dest[iRowNumber, iColNumber].lR = Source[iRowNumber, iColNumber].lR;
                    Dest[iRowNumber, iColNumber].lG = Source[iRowNumber, iColNumber].lG;
                    Dest[iRowNumber, iColNumber].lB = Source[iRowNumber, iColNumber].lB;
                    Dest[iRowNumber, iColNumber].lY = Source[iRowNumber, iColNumber].lY;
                    Dest[iRowNumber, iColNumber].lU = Source[iRowNumber, iColNumber].lU;
                    Dest[iRowNumber, iColNumber].lV = Source[iRowNumber, iColNumber].lV;
                }
            }
        }

        static public void SetWidthAndHeight(int width, int height)
        {
            video_width = width;
            video_height = height;
        }

        static public void PerformCSC(BitmapColor[,] bmpIn, bool bcmRGB2YCbCr)
        {
            // Channels are 8-bit in and out. Inputs are shifted left by 2 to 10 bits, and the
            // matrix product is shifted right by 10 - (16 - 10) = 4 to a 16-bit scale. Offsets
            // reach that scale by << 6, and the sum is rounded with 128 and shifted right by 16 -
            // 8 = 8.
            int PFyuv = 8;
            int clipRange = 0xff;
            int[] offset = new int[3];
            int[] result_offset = new int[3];
            int[] matrix = new int[9];
            int src0, src1, src2;
            int dst0, dst1, dst2;
            int src_offset0, src_offset1, src_offset2;
            int dst_offset0, dst_offset1, dst_offset2;
            int src0_, src1_, src2_, dst0_, dst1_, dst2_;
            int src_shift_in_offset, src_shift_in_matrix;
            int dst_shift_in_offset;
            bool sign_add_in_src;
            bool sign_add_in_dst;
            int out_bits = 8;
            int video_width1 = video_width;
            int video_height1 = video_height;
            // RGB to YUV adds 64 to the first output and 0x200 to the other two. YUV to RGB
            // subtracts 64 from the first input and 512 from the other two. All these offsets are
            // in 10-bit units.
            if (bcmRGB2YCbCr)
            {
                //from PC spec
                sign_add_in_src = false;
                sign_add_in_dst = true;
                offset[0] = 0; offset[1] = 0; offset[2] = 0;
                result_offset[0] = 64; result_offset[1] = 0; result_offset[2] = 0;
                matrix[0] = 263; matrix[1] = 516; matrix[2] = 100;
                matrix[3] = -152; matrix[4] = -298; matrix[5] = 450;
                matrix[6] = 450; matrix[7] = -377; matrix[8] = -73;
            }
            else
            {
                sign_add_in_src = true;
                sign_add_in_dst = false;
                offset[0] = -64; offset[1] = 0; offset[2] = 0;
                result_offset[0] = 0; result_offset[1] = 0; result_offset[2] = 0;
                matrix[0] = 1192; matrix[1] = -2; matrix[2] = 1634;
                matrix[3] = 1192; matrix[4] = -401; matrix[5] = -833;
                matrix[6] = 1192; matrix[7] = 2066; matrix[8] = -1;
            }

            src_offset0 = offset[0];
            src_offset1 = offset[1] + (sign_add_in_src ? -512 : 0);
            src_offset2 = offset[2] + (sign_add_in_src ? -512 : 0);
            src_shift_in_offset = 10 - PFyuv;
            // With PFyuv at 8 the shift is 2 and this branch is not taken. For inputs wider than
            // 10 bits it would fold the scaling into the offsets instead.
            if (src_shift_in_offset < 0)
            {
                src_offset0 <<= -src_shift_in_offset;
                src_offset1 <<= -src_shift_in_offset;
                src_offset2 <<= -src_shift_in_offset;
                src_shift_in_offset = 0;
            }

            dst_offset0 = result_offset[0];
            dst_offset1 = result_offset[1] + (sign_add_in_dst ? 0x200 : 0);
            dst_offset2 = result_offset[2] + (sign_add_in_dst ? 0x200 : 0);
            dst_offset0 <<= 6;
            dst_offset1 <<= 6;
            dst_offset2 <<= 6;

            src_shift_in_matrix = 10 - (16 - Math.Max(PFyuv, 10));
            dst_shift_in_offset = 16 - out_bits;
            int rounding00001 = (dst_shift_in_offset > 0 ? 1 << (dst_shift_in_offset - 1) : 0);

            for (int row = 0; row < video_height1; row++)
            {
                for (int col = 0; col < video_width1; col++)
                {
                    if (bcmRGB2YCbCr)
                    {
                        src0 = (int)bmpIn[col, row].lR;
                        src1 = (int)bmpIn[col, row].lG;
                        src2 = (int)bmpIn[col, row].lB;
                        dst0 = (int)bmpIn[col, row].lR;
                        dst1 = (int)bmpIn[col, row].lG;
                        dst2 = (int)bmpIn[col, row].lB;
                    }
                    else
                    {
                        src0 = (int)bmpIn[col, row].lY;
                        src1 = (int)bmpIn[col, row].lU;
                        src2 = (int)bmpIn[col, row].lV;
                        dst0 = (int)bmpIn[col, row].lY;
                        dst1 = (int)bmpIn[col, row].lU;
                        dst2 = (int)bmpIn[col, row].lV;
                    }


                    // RGB (0, 0, 0) gives Y = (4096 + 128) >> 8 = 16 and U = V = (32768 + 128) >>
                    // 8 = 128. For (255, 255, 255) the inputs are 1020 and the Y row sums to 879.
                    // 896580 >> 4 = 56036, then (56036 + 4224) >> 8 = 235, and both chroma rows
                    // sum to 0, giving 128.
                    src0_ = (src0 << src_shift_in_offset) + src_offset0;
                    src1_ = (src1 << src_shift_in_offset) + src_offset1;
                    src2_ = (src2 << src_shift_in_offset) + src_offset2;

                    dst0_ = (matrix[0] * src0_ + matrix[1] * src1_ + matrix[2] * src2_) >> src_shift_in_matrix;
                    dst1_ = (matrix[3] * src0_ + matrix[4] * src1_ + matrix[5] * src2_) >> src_shift_in_matrix;
                    dst2_ = (matrix[6] * src0_ + matrix[7] * src1_ + matrix[8] * src2_) >> src_shift_in_matrix;

                    dst0_ = ((dst0_ + dst_offset0 + rounding00001) >> dst_shift_in_offset);
                    dst1_ = ((dst1_ + dst_offset1 + rounding00001) >> dst_shift_in_offset);
                    dst2_ = ((dst2_ + dst_offset2 + rounding00001) >> dst_shift_in_offset);

                    // Each result is clamped to 0..255, so the stored channel always stays within
                    // 8 bits.
                    if (dst0_ < 0)
                        dst0 = 0;
                    else if (dst0_ > clipRange)
                        dst0 = clipRange;
                    else
                        dst0 = dst0_;

                    if (dst1_ < 0)
                        dst1 = 0;
                    else if (dst1_ > clipRange)
                        dst1 = clipRange;
                    else
                        dst1 = dst1_;

                    if (dst2_ < 0)
                        dst2 = 0;
                    else if (dst2_ > clipRange)
                        dst2 = clipRange;
                    else
                        dst2 = dst2_;

                    // Results go to the other channel set, so the source channels keep their
                    // values and the grid holds both forms afterwards.
                    if (bcmRGB2YCbCr)
                    {
                        bmpIn[col, row].lY = dst0;
                        bmpIn[col, row].lU = dst1;
                        bmpIn[col, row].lV = dst2;
                    }
                    else
                    {
                        bmpIn[col, row].lR = dst0;
                        bmpIn[col, row].lG = dst1;
                        bmpIn[col, row].lB = dst2;
                    }
                }
            }
        }
    }
}
