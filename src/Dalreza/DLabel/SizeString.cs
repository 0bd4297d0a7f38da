/*
 * Measures a string with GDI+ and splits the measured width into the text itself and the side
 * padding that MeasureString adds. The padding is estimated once from the text's first character.
 * The measured line height is compared with the font's printed pixel height at the given vertical
 * DPI. All values are fixed at construction and read through getters.
 */
using BradeNex.Framework.Util;
using System;
using System.Drawing;

namespace Dalreza.DLabel
{
    /// <summary>
    /// 基础的字符串大小类
    /// </summary>
    public class SizeString
    {
        private float width;
        private float clientWidth;
        private float marginLeft;
        private float marginRight;
        private float marginLeftRight;
        private float sizeHeight;
        private float fontHeight;
        private float fontMarginTopBottom;

        public SizeString(Graphics g, String text, Font font, float dpiY)
        {
            // info:  一个字，如果计算出来的 Width 是不准确的，而计算出来的 Height 是准确的（坑）
            if (text.Equals(""))
                text = "汉字";

            String tempChar = text.Substring(0, 1);
            String tempString = tempChar + tempChar;

            SizeF tempCharSize = g.MeasureString(tempChar, font);

            SizeF tempStringSize = g.MeasureString(tempString, font);

            // MeasureString adds its padding once per call, so two separate characters carry it
            // twice while the pair carries it once. For example, one character at 20 and the pair
            // at 30 give padding 10, that is 5 on each side.
            marginLeftRight = tempCharSize.Width * 2F - tempStringSize.Width;
            marginRight = marginLeftRight / 2;
            marginLeft = marginRight;
            sizeHeight = tempCharSize.Height;

            fontHeight = UtilPrinter.GetPrintPixelByFont(font.Size, dpiY);
            // This is the extra vertical space in the measured line beyond the font's printed
            // height, covering top and bottom together.
            fontMarginTopBottom = sizeHeight - fontHeight;

            SizeF stringSize = g.MeasureString(text, font);
            width = stringSize.Width;

            // The full text is measured with padding included, so subtracting it once leaves the
            // width of the glyphs alone.
            clientWidth = width - marginLeftRight;
        }

        public float Width
        {
            get
            {
                return width;
            }
        }

        public float ClientWidth
        {
            get
            {
                return clientWidth;
            }
        }

        public float MarginLeftRight
        {
            get
            {
                return marginLeftRight;
            }
        }

        public float MarginLeft
        {
            get
            {
                return marginLeft;
            }
        }
        public float MarginRight
        {
            get
            {
                return marginRight;
            }
        }

        public float SizeHeight
        {
            get
            {
                return sizeHeight;
            }
        }

        public float FontHeight
        {
            get
            {
                return fontHeight;
            }
        }

        public float FontMarginTopBottom
        {
            get
            {
                return fontMarginTopBottom;
            }
        }
    }
}
