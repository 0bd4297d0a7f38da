/*
 * Renders a barcode image for an HTTP request and returns it as a PNG data URI. Sizes arrive in
 * millimetres with a resolution, and both are converted to printer pixels. The barcode type then
 * picks the renderer: "EAN_13_D" uses an element font, "CODE_128_D" uses colour, alignment, code
 * set and a minimum bar width, and every other type goes to the general renderer with a character
 * set. The resulting image is encoded as PNG and sent back as Base64 under the key "base64". Any
 * exception is logged and returned through Err.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Dalreza.BradenexBarcode;
using BradeNex.Framework.Annotation;
using BradeNex.Framework.Http;
using BradeNex.Framework.Misc;
using BradeNex.Framework.Util;
using Bradenex.DLabel;

namespace PrintWorker.Controller
{
    [RestController("/BarcodeGenerator")]
    public class BarcodeGenerator : HttpServletBase
    {
        [RequestMapping("/GetBarcodeBase64")]
        public void GetBarcodeBase64()
        {
            try
            {
                bool isGS1 = ParaBool("isGS1", false);
                float width = ParaFloat("width", 0);//单位：mm
                float height = ParaFloat("height", 0);//单位：mm
                // Resolution used to turn millimetres and mil into pixels; it is 600 when the
                // request omits it.
                float point = ParaFloat("point", 600);
                string base64 = null;

                string barcodeType = Para("barcodeType", "");
                string barcodeValue = Para("barcodeValue", "");

                int widthPixel = UtilPrinter.GetPrintPixelByMM(width, point);
                int heightPixel = UtilPrinter.GetPrintPixelByMM(height, point);

                Bitmap image;

                // An empty value yields a 1×1 bitmap instead of an error, so the caller still gets
                // a valid PNG data URI.
                if (barcodeValue.Equals(""))
                {
                    image = new Bitmap(1, 1);
                }
                else
                {
                    if (UtilString.Equals(barcodeType, "EAN_13_D"))
                    {
                        string strFont = Para("elementFont", "");
                        ElementFont eFont = new ElementFont(strFont);
                        image = BradenexLabel.GetBarcodeByBradenexLabel("EAN_13_D", barcodeValue, widthPixel, heightPixel, eFont, point);
                    }
                    else if (UtilString.Equals(barcodeType, "CODE_128_D"))
                    {
                        int minUnitWidthMil = ParaInt("minUnitWidth", 0);
                        // A minimum bar width of zero or less is passed on as 0 pixels instead of
                        // being converted.
                        int minUnitWidthPixel = minUnitWidthMil > 0 ? UtilPrinter.GetPrintPixelByMil(minUnitWidthMil, point) : 0;
                        string barcodeAlign = Para("barcodeAlign", "");
                        string barcodeColor = Para("barcodeColor", "");
                        string codeSet = Para("codeSet", "");
                        Color foreColor = Color.Black;
                        // FromHtml accepts forms such as "#000000" or a colour name; a value it
                        // cannot parse throws and ends in Err.
                        if (barcodeColor != null && !barcodeColor.Equals(""))
                        {
                            foreColor = System.Drawing.ColorTranslator.FromHtml(barcodeColor);
                        }

                        image = Code128.GetImage(barcodeValue, codeSet, isGS1, widthPixel, heightPixel, foreColor, Color.White, barcodeAlign, minUnitWidthPixel);
                    }
                    else
                    {
                        string strCharacterSet = Para("characterSet", "");
                        image = BradenexLabel.GetBarcodeByZxing(barcodeType, barcodeValue, widthPixel, heightPixel, isGS1, strCharacterSet);
                    }
                }

                byte[] buffer;
                // Both the bitmap and the stream are disposed when the block ends, after the bytes
                // have been copied out.
                using (image)
                using (MemoryStream stream = new MemoryStream())
                {
                    image.Save(stream, ImageFormat.Png);
                    buffer = new byte[stream.Length];//从流中读取字节
                    // Save leaves the stream position at the end, so it is rewound before the
                    // bytes are read back.
                    stream.Position = 0;
                    stream.Read(buffer, 0, (int)stream.Length);
                }

                base64 = "data:image/png;base64," + Convert.ToBase64String(buffer);

                Ok("base64", base64);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                Err(ex);
            }
        }
    }
}
