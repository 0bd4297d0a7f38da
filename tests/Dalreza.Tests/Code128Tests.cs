/*
 * Checks the Code 128 image generator in two ways. One counts modules in a one-pixel-per-module
 * drawing, which shows which code sets were chosen. The other decodes a larger drawing with ZXing
 * after framing it in a white quiet zone. The workstation tests also use DecodeFramed to read
 * printed bitmaps.
 */
using System;
using System.Drawing;
using Dalreza.BradenexBarcode;
using Xunit;
using ZXing;
using ZXing.Common;

namespace Dalreza.Tests
{
    public class Code128Tests
    {
        /// <summary>
        /// Draws at one pixel a module, left-aligned: the last bar's end is the symbol's module count.
        /// </summary>
        private static int Modules(string value, string codeSet, bool isGS1 = false)
        {
            using (Bitmap image = Code128.GetImage(value, codeSet, isGS1, 400, 10, Color.Black, Color.White, "left", 1))
            {
                int last = 0;
                for (int x = 0; x < image.Width; x++)
                {
                    // Row 5 crosses every bar. A red channel under 128 counts as dark, and the
                    // last dark column is the end of the stop pattern.
                    if (image.GetPixel(x, 5).R < 128) last = x;
                }
                return last + 1;
            }
        }

        private static Result Decode(string value, string codeSet, bool isGS1)
        {
            using (Bitmap image = Code128.GetImage(value, codeSet, isGS1, 600, 60, Color.Black, Color.White, "", 0))
            {
                return DecodeFramed(image, new DecodingOptions { TryHarder = true, AssumeGS1 = isGS1, PossibleFormats = new[] { BarcodeFormat.CODE_128 } });
            }
        }

        /// <summary>
        /// Decodes the image on a white frame of 20 pixels, the quiet zone that a reader needs.
        /// </summary>
        internal static Result DecodeFramed(Bitmap image, DecodingOptions options)
        {
            // 20 white pixels on each side make the frame 40 pixels wider and 40 taller than the
            // image.
            using (Bitmap framed = new Bitmap(image.Width + 40, image.Height + 40))
            {
                using (Graphics g = Graphics.FromImage(framed))
                {
                    g.Clear(Color.White);
                    g.DrawImage(image, 20, 20, image.Width, image.Height);
                }
                return new BarcodeReader { Options = options }.Decode(framed);
            }
        }

        [Fact]
        public void SetsAreForcedOrChosenPerRunOfDigits()
        {
            // start + data symbols + check digit, 11 modules each, and the 13-module stop
            Assert.Equal(6 * 11 + 13, Modules("12345678", ""));
            // Forcing set B spends one symbol on each digit: start, 8 digits and check make 10
            // symbols, against 6 when digit pairs go in set C.
            Assert.Equal(10 * 11 + 13, Modules("12345678", "B"));
            // Automatic choice: start, A, B, a switch to C, four digit pairs and check make 9
            // symbols. Forced A takes start, 10 characters and check, which is 12.
            Assert.Equal(9 * 11 + 13, Modules("AB12345678", ""));
            Assert.Equal(12 * 11 + 13, Modules("AB12345678", "A"));
            Assert.Equal("AB12345678", Decode("AB12345678", "", false).Text);
            Assert.Equal("x\t1", Decode("x\t1", "", false).Text);
            Assert.Equal("00123456", Decode("00123456", "C", false).Text);
        }

        [Fact]
        public void Gs1PutsFnc1AfterStartAndForEachGroupSeparator()
        {
            Result result = Decode("\x1D" + "0101234567890128\x1D" + "10ABC", "", true);
            Assert.Equal("]C1" + "0101234567890128\x1D" + "10ABC", result.Text);
            Assert.Equal("]C1", result.ResultMetadata[ResultMetadataType.SYMBOLOGY_IDENTIFIER]);
            // The leading group separator adds exactly one 11-module FNC1 symbol to the same
            // digits.
            Assert.Equal(Modules("0101234567890128", "") + 11, Modules("0101234567890128", "", true));
        }

        [Fact]
        public void ValuesOutsideTheSetOrAreaThrow()
        {
            // An odd digit count cannot fill the pairs of set C, and lowercase letters are outside
            // set A, so both are expected to throw.
            Assert.ThrowsAny<Exception>(() => Modules("123", "C"));
            Assert.ThrowsAny<Exception>(() => Modules("ab", "A"));
            // 8 digits encoded automatically need 79 modules. A width of 78 pixels is too narrow,
            // and 79 is the smallest width that draws.
            Assert.ThrowsAny<Exception>(() => Code128.GetImage("12345678", "", false, 78, 10, Color.Black, Color.White, "", 0));
            Assert.NotNull(Code128.GetImage("12345678", "", false, 79, 10, Color.Black, Color.White, "", 0));
        }
    }
}
