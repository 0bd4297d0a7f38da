/*
 * Turns a digit string into an EAN-13 bar pattern and paints it onto a bitmap. GetImage first
 * normalises the input with ParseCode. GetBinString then expands it into a 95-character string of
 * '1' (bar) and '0' (space) modules. GetLineWidth picks a whole number of pixels per module, and
 * DrawLine paints one rectangle for each '1'. Guard bars come out taller than digit bars, and the
 * strip below the short bars is left free for text, though no digits are drawn here.
 */
using BradeNex.Framework.Util;
using System;
using System.Drawing;
using System.Text;

namespace Bradenex.DLabel
{

    /// <summary>
    /// EAN13条码图片生成 (13位数字)
    /// zxing内部无法生成，对100%宽度还是有问题，用自己方法生成
    /// </summary>
    public static class EncodeEAN13
    {
        private const int MIN_LINE_WIDTH = 1;

        /// <summary>
        /// Left offset, in modules, before the first bar; GetLineWidth also adds it to the module
        /// count when sizing.
        /// </summary>
        private const int MIN_SPACE_WIDTH = 11;

        /// <summary>
        /// 用Doys方法生成EAN13条码图片
        /// </summary>
        /// <param name="ean13"></param>
        /// <param name="width">条码图像最大宽度 (像素)</param>
        /// <param name="height">条码图像最大高度 (像素)</param>
        /// <param name="textHeight">条码数字文本框高度</param>
        /// <returns></returns>
        public static Bitmap GetImage(string ean13, int width, int height, int textHeight, ElementFont elFont)
        {
            string eanChecked = EncodeEAN13.ParseCode(ean13);

            string binString = EncodeEAN13.GetBinString(eanChecked);
            // Throws when width cannot give at least one pixel per module (see GetLineWidth).
            int lineWidth = EncodeEAN13.GetLineWidth(binString, width);

            // Digit bars end textHeight above the bottom and guard bars end 0.6·textHeight above
            // it; e.g. height 100 and textHeight 20 give 80 and 88.
            int heightLineShort = height - textHeight;
            int heightLineLong = (int)(height - textHeight * 0.6f);

            // The bitmap is only as tall as the long bars and only the bars are painted, so other
            // pixels keep their initial value; only elFont.Color is used, and the caller owns the
            // returned Bitmap.
            Bitmap image = new Bitmap(width, heightLineLong);
            Graphics g = Graphics.FromImage(image);
            SolidBrush brush = new SolidBrush(elFont.Color);
            EncodeEAN13.DrawLine(g, binString, lineWidth, brush, heightLineShort, heightLineLong);
            brush.Dispose();
            g.Dispose();

            return image;
        }

        public static string ParseCode(string eanString)
        {
            // Empty input becomes a fixed sample code; shorter input is right-padded with '0' and
            // longer input is cut to 13, so 12 or 13 characters reach the check below.
            if (eanString.Equals(""))
                eanString = "6 901234 567892".Replace(" ", "");
            else
            {
                if (eanString.Length < 12)
                    eanString = eanString.PadRight(12, '0');
                else if (eanString.Length > 13)
                    eanString = eanString.Substring(0, 13);
            }
            // Twelve characters get the check digit appended; thirteen must already end in the
            // right one or this throws, e.g. "1" pads to "100000000000" and becomes
            // "100000000009".
            if (eanString.Length == 12)
                eanString += UtilBradenexLabel.GetChecksumEAN13(eanString);
            else
            {
                if (!eanString.Substring(12, 1).Equals(UtilBradenexLabel.GetChecksumEAN13(eanString.Substring(0, 12))))
                    throw new Exception("code checksum error");
            }
            return eanString;
        }

        public static string GetBinString(string ean13String)
        {
            int code;
            int c;
            // The first digit is not drawn as bars itself; it picks the CODES row whose column 0
            // says which pattern column (1 or 2) each of the six left digits uses.
            int i = Convert.ToInt32(ean13String.Substring(0, 1));
            string[] ean13Array = UtilString.ToArray(ean13String.Substring(1));
            string[] template = UtilString.ToArray(CODES[i, 0]);
            StringBuilder s_temp = new StringBuilder();
            // Start guard, then 6×7 left modules, the centre guard, 6×7 right modules and the end
            // guard: 95 modules, which DrawLine's index ranges rely on.
            s_temp.Append("101");
            for (int index = 0; index < 6; index++)
            {
                // A non-digit character makes Convert.ToInt32 throw FormatException.
                c = Convert.ToInt32(ean13Array[index]);
                code = Convert.ToInt32(template[index]);
                s_temp.Append(CODES[c, code]);
            }
            s_temp.Append("01010");
            for (int index = 6; index < 12; index++)
            {
                c = Convert.ToInt32(ean13Array[index]);
                // The right half always uses column 3, whatever the first digit is.
                s_temp.Append(CODES[c, 3]);
            }
            s_temp.Append("101");
            return s_temp.ToString();
        }

        /// <summary>
        /// Rows are digits 0–9; column 0 holds a six-character column selector, columns 1–3 hold
        /// seven-module patterns.
        /// </summary>
        private static readonly string[,] CODES = new string[,] {
            {"111111", "0001101", "0100111", "1110010"},
            {"112122", "0011001", "0110011", "1100110"},
            {"112212", "0010011", "0011011", "1101100"},
            {"112221", "0111101", "0100001", "1000010"},
            {"121122", "0100011", "0011101", "1011100"},
            {"122112", "0110001", "0111001", "1001110"},
            {"122211", "0101111", "0000101", "1010000"},
            {"121212", "0111011", "0010001", "1000100"},
            {"121221", "0110111", "0001001", "1001000"},
            {"122121", "0001011", "0010111", "1110100"}
        };

        private static void DrawLine(Graphics g, string ean13BinString, int lineWidth, SolidBrush brush, int lineHeightShort, int lineHeightLong)
        {
            string[] vals = UtilString.ToArray(ean13BinString);
            // Drawing starts MIN_SPACE_WIDTH modules in from the left edge; each rectangle is one
            // module wide.
            Rectangle r = new Rectangle(lineWidth * MIN_SPACE_WIDTH, 0, lineWidth, 1);
            for (int i = 0; i < vals.Length; i++)
            {
                if (vals[i].Equals("1"))
                {
                    // Long for indexes 0–2 (start guard), 45–49 (centre guard) and 92–94 (end
                    // guard), short otherwise; e.g. i=46 is long and i=50 is short.
                    if (!((i >= 3) && (i < 45 || i > 49)) || i > 91)
                    {
                        r.Height = lineHeightLong;
                    }
                    else { r.Height = lineHeightShort; }
                    g.FillRectangle(brush, r);
                }
                // X advances for every module, so each '0' leaves a lineWidth-wide gap.
                r.X += lineWidth;
            }
        }

        private static int GetLineWidth(string ean13BinString, int width)
        {
            int lineLength = ean13BinString.Length;
            int rectWidth = lineLength + MIN_SPACE_WIDTH;
            // Whole pixels per module over 95+11=106 modules; width 320 gives 3, so bars span x=33
            // to 318, and any width under 106 gives 0 and throws.
            int intWidth = (width - (width % rectWidth)) / rectWidth;
            if (intWidth < 1)
                throw new Exception("The bar code area is too small");
            return intWidth;
        }


    }
}
