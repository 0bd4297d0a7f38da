/*
 * Parses one label element's position JSON into a HashMap and turns its values into pixel
 * rectangles for drawing. Scalar properties such as margins, box size, barcode and text offsets,
 * alignment, angle and layer read their key on first access and cache the result behind a -1 or
 * null marker. The GetRectangle methods combine those values with the dpi, the frame width and
 * measured text sizes through UtilPrinter.GetPrintPixelByMM. Each one computes its rectangle once
 * and returns that cached copy on every later call, whatever arguments are passed then. Format
 * builds the matching StringFormat from the same alignment keys.
 */
using Dalreza.DLabel;
using BradeNex.Framework.Misc;
using BradeNex.Framework.Util;
using System;
using System.Drawing;

namespace Bradenex.DLabel
{
    public class ElementPosition
    {
        private HashMap mapPosition;
        public ElementPosition(String elementPositionString)
        {
            Init(elementPositionString);
        }

        /// <summary>
        /// A parse failure is reported and leaves an empty map, so every getter still has a map to
        /// query.
        /// </summary>
        private void Init(String elementPositionString)
        {
            try
            {
                mapPosition = UtilJson.DeserializeToHashMap(elementPositionString);

            }
            catch (Exception e)
            {
                UtilMessage.ShowError(e);
                mapPosition = new HashMap();
            }
        }

        /// <summary>
        /// Holds -1 until read, then 1 for hidden or 0 for visible, so one field serves as both the
        /// cache and the not-yet-read marker.
        /// </summary>
        private float _hidden = -1;
        /// <summary>
        /// 0 - 正常显示（0-可见，1-不可见）
        /// </summary>
        public bool Hidden
        {
            get
            {
                if (_hidden == -1)
                {
                    _hidden = mapPosition.GetBool("hidden") ? 1 : 0;
                }
                return _hidden == 1;
            }
        }


        private float _layer = -1;

        /**
	     * 图层
         * 1： 改元素处于底层，2： 默认，中间层，3： 改元素处于最上层
         */
        public float Layer
        {
            get
            {
                if (_layer == -1)
                {
                    // The key is parsed as an integer and stored as a float, so a fractional
                    // string such as 2.5 throws a FormatException instead of being rounded.
                    _layer = Convert.ToInt32(mapPosition.GetString("layer"));
                }
                return _layer;
            }
        }

        private float _marginTop = -1;
        /// <summary>
        /// 元素上边距
        /// </summary>
        public float MarginTop
        {
            get
            {
                // -1 marks a margin not yet read. A stored value of exactly -1 cannot be told
                // apart from the marker and is parsed again on each get; every other value is read
                // once.
                if (_marginTop == -1)
                {
                    _marginTop = Convert.ToSingle(mapPosition.GetString("marginTop"));
                }
                return _marginTop;
            }
        }

        private float _marginBottom = -1;
        /// <summary>
        /// 元素下边距
        /// </summary>
        public float MarginBottom
        {
            get
            {
                if (_marginBottom == -1)
                {
                    _marginBottom = Convert.ToSingle(mapPosition.GetString("marginBottom"));
                }
                return _marginBottom;
            }
        }
        
        public float MarginVertical
        {
            get
            {
                // Total vertical margin in the same units as Height, e.g. top 2 plus bottom 3
                // gives 5; GetRectangleMulti subtracts it when centring lines.
                return MarginTop + MarginBottom;
            }
        }

        private float _marginLeft = -1;
        /// <summary>
        /// 元素左边距
        /// </summary>
        public float MarginLeft
        {
            get
            {
                if (_marginLeft == -1)
                {
                    _marginLeft = Convert.ToSingle(mapPosition.GetString("marginLeft"));
                }
                return _marginLeft;
            }
        }

        private float _marginRight = -1;
        /// <summary>
        /// 元素右边距
        /// </summary>
        public float MarginRight
        {
            get
            {
                if (_marginRight == -1)
                {
                    _marginRight = Convert.ToSingle(mapPosition.GetString("marginRight"));
                }
                return _marginRight;
            }
        }

        public float MarginHorizon
        {
            get
            {
                return MarginLeft + MarginRight;
            }
        }

        /// <summary>
        /// 当打印方向不同时需要用到
        /// X0 是图框左上角的旋转中心点坐标
        /// </summary>
        private float _x0 = -1;
        public float X0
        {
            get
            {
                // Without rotation X0 is just Left. With a non-zero Angle, the P1 entry, itself a
                // JSON string, is parsed and its x is added, e.g. Left 10 and P1 x 4 give 14. The
                // result is cached, so Angle and P1 are read only on the first get.
                if (_x0 == -1)
                {
                    _x0 = Left;
                    if (this.Angle != 0)
                    {
                        HashMap mapPoint1 = UtilJson.DeserializeToHashMap(mapPosition.GetString("P1"));
                        _x0 += mapPoint1.GetFloat("x");
                    }
                }
                return _x0;
            }
        }

        /**
         * Y0 是图框左上角的旋转中心点坐标
         **/
        private float _y0 = -1;
        public float Y0
        {
            get
            {
                // Same rule as X0 on the vertical axis: Top, plus P1's y when Angle is non-zero.
                if (_y0 == -1)
                {
                    _y0 = Top;
                    if (this.Angle != 0)
                    {
                        HashMap mapPoint1 = UtilJson.DeserializeToHashMap(mapPosition.GetString("P1"));
                        _y0 += mapPoint1.GetFloat("y");
                    }
                }
                return _y0;
            }
        }


        private float _top = -1;
        /// <summary>
        /// 图框的上边缘位置（毫米）
        /// </summary>
        public float Top
        {
            get
            {
                if (_top == -1)
                {
                    // Top and Left fall back to "0" when the key is absent, unlike Width and
                    // Height, which pass no fallback to GetString.
                    _top = Convert.ToSingle(mapPosition.GetString("top", "0"));
                }
                return _top;
            }
        }

        private float _left = -1;
        /// <summary>
        /// 图框的左边缘位置（毫米）
        /// </summary>
        public float Left
        {
            get
            {
                if (_left == -1)
                {
                    _left = Convert.ToSingle(mapPosition.GetString("left", "0"));
                }
                return _left;
            }
        }

        private float _width = -1;
        /// <summary>
        /// 图框的宽度（毫米）
        /// </summary>
        public float Width
        {
            get
            {
                if (_width == -1)
                {
                    // Width and Height describe the element's outer box. GetRectangleFrameFill
                    // converts them directly, while the image and text rectangles first subtract
                    // frame width and margins from them.
                    _width = Convert.ToSingle(mapPosition.GetString("width"));
                }
                return _width;
            }
        }

        private float _height = -1;
        public float Height
        {
            get
            {
                if (_height == -1)
                {
                    _height = Convert.ToSingle(mapPosition.GetString("height"));
                }
                return _height;
            }
        }

        private float _topBarcode = -1;
        /// <summary>
        /// 条码上边缘位置（毫米）
        /// </summary>
        public float TopBarcode
        {
            get
            {
                if (_topBarcode == -1)
                {
                    // The four barcode values describe a separate rectangle, which GetRectangle2D
                    // converts to pixels on its own without using the box margins.
                    _topBarcode = Convert.ToSingle(mapPosition.GetString("topBarcode"));
                }
                return _topBarcode;
            }
        }

        private float _leftBarcode = -1;
        public float LeftBarcode
        {
            get
            {
                if (_leftBarcode == -1)
                {
                    _leftBarcode = Convert.ToSingle(mapPosition.GetString("leftBarcode"));
                }
                return _leftBarcode;
            }
        }

        private float _widthBarcode = -1;
        /// <summary>
        /// 条码的宽度（毫米）
        /// </summary>
        public float WidthBarcode
        {
            get
            {
                if (_widthBarcode == -1)
                {
                    _widthBarcode = Convert.ToSingle(mapPosition.GetString("widthBarcode"));
                }
                return _widthBarcode;
            }
        }

        private float _heightBarcode = -1;
        /// <summary>
        /// 条码条码的高度（毫米）
        /// </summary>
        public float HeightBarcode
        {
            get
            {
                if (_heightBarcode == -1)
                {
                    _heightBarcode = Convert.ToSingle(mapPosition.GetString("heightBarcode"));
                }
                return _heightBarcode;
            }
        }

        private float _topText = -1;
        /// <summary>
        /// 文本上边缘位置（毫米）
        /// </summary>
        public float TopText
        {
            get
            {
                if (_topText == -1)
                {
                    _topText = Convert.ToSingle(mapPosition.GetString("topText"));
                }
                return _topText;
            }
        }

        private float _leftText = -1;
        /// <summary>
        /// 文本左边缘位置（毫米）
        /// </summary>
        public float LeftText
        {
            get
            {
                if (_leftText == -1)
                {
                    _leftText = Convert.ToSingle(mapPosition.GetString("leftText"));
                }
                return _leftText;
            }
        }

        /// <summary>
        /// 条码的水平对齐方式
        /// </summary>
        private String _barcodeAlign;
        public String BarcodeAlign
        {
            get
            {
                if (_barcodeAlign == null)
                {
                    _barcodeAlign = mapPosition.GetString("barcodeAlign");
                }
                return _barcodeAlign;
            }
        }


        /// <summary>
        /// 文本水平对齐方式
        /// </summary>
        private String _textAlign;
        public String TextAlign
        {
            get
            {
                if (_textAlign == null)
                {
                    // TextAlign and VerticalAlign pass an empty-string fallback, and the rectangle
                    // methods call Equals on them directly; any value other than the ones they
                    // test for takes their final default branch.
                    _textAlign = mapPosition.GetString("textAlign", "");
                }
                return _textAlign;
            }
        }

        private String _verticalAlign;
        /// <summary>
        /// 内容垂直对齐方式【top,middle,bottom】
        /// </summary>
        public String VerticalAlign
        {
            get
            {
                if (_verticalAlign == null)
                {
                    _verticalAlign = mapPosition.GetString("verticalAlign", "");
                }
                return _verticalAlign;
            }
        }
        private float _angle = -1;

        /// <summary>
        /// 元素旋转角度
        /// </summary>
        public float Angle
        {
            get
            {
                if (_angle == -1)
                {
                    // The angle defaults to "0", and X0 and Y0 treat any non-zero value as
                    // rotated.
                    _angle = Convert.ToSingle(mapPosition.GetString("angle", "0"));
                }
                return _angle;
            }
        }

        /// <summary>
        /// 计算长方形图框的实际起点和大小（像素为单位）
        /// 【无论是否包含边框均适用的】
        /// </summary>
        private bool _blRectangleFrame = false;
        private System.Drawing.Rectangle _rectangleFrame;
        public System.Drawing.Rectangle GetRectangleFrameFill(float dpiX, float dpiY)
        {
            // Built once from Left, Top, Width and Height with no frame or margin adjustment, so
            // it covers the whole element box; the dpi arguments of later calls are ignored.
            if (! _blRectangleFrame)
            {
                _rectangleFrame = new System.Drawing.Rectangle()
                {
                    X = UtilPrinter.GetPrintPixelByMM(Left, dpiX),
                    Y = UtilPrinter.GetPrintPixelByMM(Top, dpiY),
                    Width = UtilPrinter.GetPrintPixelByMM(Width, dpiX),
                    Height = UtilPrinter.GetPrintPixelByMM(Height, dpiY)
                };
                _blRectangleFrame = true;
            }
            return _rectangleFrame;
        }

        private bool blRectangleImageZoom = false;
        private Rectangle _rectangleImageZoom;
        public Rectangle GetRectangleImageZoom(float dpiX, float dpiY, float frameWidth, int imgWidth, int imgHeight)
        {
            // Fits an image of imgWidth × imgHeight into the inner image rectangle without
            // distortion. The dimension that would overflow keeps the box size and the other one
            // is shrunk, then the box is shifted according to VerticalAlign or TextAlign.
            if (! blRectangleImageZoom)
            {
                // GetRectangleImage is cached as well, so this shares its first dpi and frame
                // width. Rectangle is a struct, so adjusting the copy here leaves that cache
                // untouched.
                _rectangleImageZoom = GetRectangleImage(dpiX, dpiY, frameWidth);

                int deformationWidth, deformationHeight;
                // Both ratios are width over height, computed in float arithmetic, so a zero
                // height gives infinity or NaN instead of an exception.
                float imageRatio = imgWidth * 1.0f / imgHeight;
                float positionRatio = _rectangleImageZoom.Width * 1.0f / _rectangleImageZoom.Height;
                // The image is wider than the box, so height shrinks. For example, a 200x100 box
                // with a 4:1 image gives a height of 200 / 4 = 50.
                if (imageRatio > positionRatio)
                {
                    deformationHeight = Convert.ToInt32(_rectangleImageZoom.Width / imageRatio);

                    if (VerticalAlign.Equals("middle"))    //垂直对齐方式居中
                    {
                        // Continuing that example under middle alignment, Y moves down by (100 -
                        // 50) / 2 = 25 px with integer division and the height becomes 50; bottom
                        // alignment moves it by the full 50.
                        _rectangleImageZoom.Y += (_rectangleImageZoom.Height - deformationHeight) / 2;
                        _rectangleImageZoom.Height = deformationHeight;
                    }
                    else if (VerticalAlign.Equals("bottom"))    //垂直对齐方式bottom
                    {
                        _rectangleImageZoom.Y += _rectangleImageZoom.Height - deformationHeight;
                        _rectangleImageZoom.Height = deformationHeight;
                    }
                    else
                    {
                        _rectangleImageZoom.Height = deformationHeight;
                    }
                }
                else
                {
                    // Otherwise the image is relatively taller, so the width shrinks instead, and
                    // horizontal placement reads TextAlign. For a 200 × 100 box and a 1:1 image
                    // the width is 100 × 1 = 100; center shifts X by (200 - 100) / 2 = 50, right
                    // shifts it by 100, and any other value leaves X as it is.
                    deformationWidth = Convert.ToInt32(_rectangleImageZoom.Height * imageRatio);

                    if (TextAlign.Equals("center"))    //水平对齐方式居中
                    {
                        _rectangleImageZoom.X += (_rectangleImageZoom.Width - deformationWidth) / 2;
                        _rectangleImageZoom.Width = deformationWidth;
                    }
                    else if (TextAlign.Equals("right"))  //水平对齐方式居右
                    {
                        _rectangleImageZoom.X += _rectangleImageZoom.Width - deformationWidth;
                        _rectangleImageZoom.Width = deformationWidth;
                    }
                    else
                    {
                        _rectangleImageZoom.Width = deformationWidth;
                    }
                }
                blRectangleImageZoom = true;
            }
            return _rectangleImageZoom;
        }

        private bool blRectangleImage = false;
        private Rectangle _rectangleImage;
        /// <summary>
        /// Shrinks the element box inward by the frame width on every side and by each margin, then
        /// converts to pixels. For Width 50, frame width 1, MarginLeft 2 and MarginRight 3, the
        /// width is 50 - 2 - 2 - 3 = 43 before conversion. Left and top start at the frame width
        /// plus the margin and do not include Left or Top.
        /// </summary>
        public Rectangle GetRectangleImage(float dpiX, float dpiY, float frameWidth)
        {
            if (!blRectangleImage)
            {
                float left = frameWidth + MarginLeft;
                float top = frameWidth + MarginTop;
                float width = Width - 2 * frameWidth - MarginLeft - MarginRight;
                float height = Height - 2 * frameWidth - MarginTop - MarginBottom;

                _rectangleImage = new System.Drawing.Rectangle()
                {
                    X = UtilPrinter.GetPrintPixelByMM(left, dpiX),
                    Y = UtilPrinter.GetPrintPixelByMM(top, dpiY),
                    Width = UtilPrinter.GetPrintPixelByMM(width, dpiX),
                    Height = UtilPrinter.GetPrintPixelByMM(height, dpiY)
                };
                blRectangleImage = true;
            }
            return _rectangleImage;
        }

        private bool _blRectangleSingle = false;
        private System.Drawing.Rectangle _rectangleSingle;
        /// <summary>
        /// Places one line of measured text inside the element. The horizontal size and offset come
        /// from the inner box plus the padding values in sizeS, the vertical offset comes from
        /// VerticalAlign and sizeS.FontHeight, and the height is sizeS.SizeHeight as given.
        /// frame.Width is combined with Width and the margins before the conversion to pixels.
        /// </summary>
        public Rectangle GetRectangleSingle(float dpiX, float dpiY, ElementFrame frame, ElementFont font, SizeString sizeS)
        {
            if (!_blRectangleSingle)
            {
                float left, top;

                float width = UtilPrinter.GetPrintPixelByMM(Width - 2 * frame.Width - MarginLeft - MarginRight, dpiX);
                float height = sizeS.SizeHeight;

                // Justify adds the padding once and starts the box half of it to the left; the
                // other alignments add it twice. With an inner width of 300 px and MarginLeftRight
                // 10, justify gives width 310 starting 5 px left of the inner edge, center gives
                // 320 starting 10 px left, and right gives 320 starting 15 px left.
                if (TextAlign.Equals("justify"))    //水平对齐方式两端对齐
                {
                    width += sizeS.MarginLeftRight;
                    left = UtilPrinter.GetPrintPixelByMM(frame.Width + MarginLeft, dpiX) - 0.5f * sizeS.MarginLeftRight;
                }
                else
                {
                    width += 2*sizeS.MarginLeftRight;
                    if (TextAlign.Equals("right"))  //水平对齐方式居右
                    {
                        left = UtilPrinter.GetPrintPixelByMM(frame.Width + MarginLeft, dpiX) - 1.5f * sizeS.MarginLeftRight;
                    } else if (TextAlign.Equals("center"))  //水平对齐方式居中
                    {
                        left = UtilPrinter.GetPrintPixelByMM(frame.Width + MarginLeft, dpiX) - sizeS.MarginLeftRight;
                    }
                    else
                    {
                        // Left and unset alignment shift back by sizeS.MarginLeft alone, not by
                        // the combined padding.
                        left = UtilPrinter.GetPrintPixelByMM(frame.Width + MarginLeft, dpiX) - sizeS.MarginLeft;
                    }
                }


                // Bottom alignment puts the text's bottom edge on the inner bottom edge by
                // subtracting FontHeight from it.
                if (VerticalAlign.Equals("bottom"))    //垂直对齐方式bottom
                {
                    top = UtilPrinter.GetPrintPixelByMM(Height - frame.Width - MarginBottom, dpiY) - sizeS.FontHeight;
                }
                else if (VerticalAlign.Equals("middle"))    //垂直对齐方式居中
                {
                    // Middle centres FontHeight in the inner height, e.g. inner top 20 px, inner
                    // height 100 px and FontHeight 30 give 20 + (100 - 30) / 2 = 55.
                    top = UtilPrinter.GetPrintPixelByMM(frame.Width + MarginTop, dpiY) + (UtilPrinter.GetPrintPixelByMM(Height - 2 * frame.Width - MarginTop - MarginBottom, dpiY) - sizeS.FontHeight) / 2;
                }
                else
                {
                    top = UtilPrinter.GetPrintPixelByMM(frame.Width + MarginTop, dpiY);
                }

                if (font.HasVerticalMargin)
                {
                    // Moves the box up by half the font's vertical margin. Convert.ToInt32 rounds
                    // to the nearest integer with halves going to even, so a margin of 5 gives 2
                    // and 7 gives 4.
                    top -= Convert.ToInt32(sizeS.FontMarginTopBottom * 0.5f);
                }

                // The int casts truncate the float coordinates toward zero, so 55.9 becomes 55 and
                // -4.5 becomes -4.
                _rectangleSingle = new System.Drawing.Rectangle()
                {
                    X = (int)left,
                    Y = (int)top,
                    Width = (int)width,
                    Height = (int)height
                };
                _blRectangleSingle = true;
            }
            return _rectangleSingle;
        }

        private bool _blRectangleMulti = false;
        private System.Drawing.Rectangle _rectangleMulti;
        /// <summary>
        /// Uses the same horizontal rules and padding as GetRectangleSingle; only the vertical
        /// placement accounts for lineCount lines of lineHeight pixels each.
        /// </summary>
        public Rectangle GetRectangleMulti(float dpiX, float dpiY, ElementFrame frame, ElementFont font
            , SizeString sizeS, float lineHeight, int lineCount)
        {
            if (!_blRectangleMulti)
            {
                float left, top;
                float width = UtilPrinter.GetPrintPixelByMM(Width - 2 * frame.Width  - MarginLeft - MarginRight, dpiX);
                float height = sizeS.SizeHeight;
                if (TextAlign.Equals("justify"))    //水平对齐方式两端对齐
                {
                    width += sizeS.MarginLeftRight;
                    left = UtilPrinter.GetPrintPixelByMM(frame.Width + MarginLeft, dpiX) - 0.5f * sizeS.MarginLeftRight;
                }
                else
                {
                    width += 2 * sizeS.MarginLeftRight;
                    if (TextAlign.Equals("right"))  //水平对齐方式居右
                    {
                        left = UtilPrinter.GetPrintPixelByMM(frame.Width + MarginLeft, dpiX) - 1.5f * sizeS.MarginLeftRight;
                    }
                    else if (TextAlign.Equals("center"))    //水平对齐方式居中
                    {
                        left = UtilPrinter.GetPrintPixelByMM(frame.Width + MarginLeft, dpiX) - sizeS.MarginLeftRight;
                    }
                    else
                    {
                        left = UtilPrinter.GetPrintPixelByMM(frame.Width + MarginLeft, dpiX) - sizeS.MarginLeft;
                    }
                }
                
                if (VerticalAlign.Equals("bottom"))    //垂直对齐方式bottom
                {
                    top = UtilPrinter.GetPrintPixelByMM(Height - frame.Width - MarginBottom, dpiY) - sizeS.FontHeight;
                    // Bottom alignment first puts the last line at the bottom, then lifts the box
                    // by the remaining lines, e.g. 3 lines of 30 px move it up by 60 more.
                    top -= lineHeight * (lineCount - 1);
                }
                else if (VerticalAlign.Equals("middle"))    //垂直对齐方式居中
                {
                    // Middle centres the whole block of lines in the inner height, which here
                    // subtracts MarginVertical. For an inner height of 120 px and 3 lines of 30
                    // px, the block starts (120 - 90) / 2 = 15 px below the inner top.
                    top = UtilPrinter.GetPrintPixelByMM(frame.Width + MarginTop, dpiY) + (UtilPrinter.GetPrintPixelByMM(Height - 2 * frame.Width - MarginVertical, dpiY) - lineHeight * lineCount) / 2;
                }
                else
                {
                    top = UtilPrinter.GetPrintPixelByMM(frame.Width + MarginTop, dpiY);
                }

                if (font.HasVerticalMargin)
                {
                    top -= Convert.ToInt32(sizeS.FontMarginTopBottom * 0.5f);
                }

                _rectangleMulti = new System.Drawing.Rectangle()
                {
                    X = (int)left,
                    Y = (int)top,
                    Width = (int)width,
                    Height = (int)height
                };
                _blRectangleMulti = true;
            }
            return _rectangleMulti;
        }

        /// <summary>
        /// 实际一维码图框的左上角位置
        /// </summary>
        private bool blRectangle1D = false;
        private Rectangle _rectangle1D;
        public Rectangle GetRectangle1D(float dpiX, float dpiY)
        {
            // Returns the same rectangle as GetRectangle2D. Because that result is cached too,
            // both follow whichever dpi GetRectangle2D was first called with.
            if(!blRectangle1D)
            {
                _rectangle1D = GetRectangle2D(dpiX, dpiY);
                blRectangle1D = true;
            }
            return _rectangle1D;
        }

        /// <summary>
        /// 实际二维码图框的左上角位置
        /// </summary>
        private bool blRectangle2D = false;
        private Rectangle _rectangle2D;
        public Rectangle GetRectangle2D(float dpiX, float dpiY)
        {
            if(! blRectangle2D)
            {
                // Converts the separate barcode values rather than the element box, so the barcode
                // rectangle ignores frame and margins.
                int left = UtilPrinter.GetPrintPixelByMM(LeftBarcode, dpiX);
                int top = UtilPrinter.GetPrintPixelByMM(TopBarcode, dpiY);
                int width = UtilPrinter.GetPrintPixelByMM(WidthBarcode, dpiX);
                int height = UtilPrinter.GetPrintPixelByMM(HeightBarcode, dpiY);

                _rectangle2D = new System.Drawing.Rectangle()
                {
                    X = left,
                    Y = top,
                    Width = width,
                    Height = height
                };
                blRectangle2D = true;
            }
            return _rectangle2D;
        }

        private System.Drawing.StringFormat _format;
        public System.Drawing.StringFormat Format
        {
            get
            {
                // Built once per instance with NoWrap, so each string stays on one line. For
                // horizontal alignment, center maps to Center, right to Far and any other
                // TextAlign to Near. For line alignment, middle maps to Center, bottom to Far, and
                // top or anything else to Near.
                if (_format == null)
                {
                    _format = new System.Drawing.StringFormat()
                    {
                        FormatFlags = StringFormatFlags.NoWrap
                    };
                    if (UtilString.Equals(TextAlign, "center"))       //水平对齐方式居中
                    {
                        _format.Alignment = StringAlignment.Center;
                    }
                    else if (UtilString.Equals(TextAlign, "right"))  //水平对齐方式居右
                    {
                        _format.Alignment = StringAlignment.Far;
                    }
                    else   //水平对齐方式居左
                    {
                        _format.Alignment = StringAlignment.Near;
                    }

                    if (UtilString.Equals(VerticalAlign, "middle"))  //垂直对齐方式居中
                    {
                        _format.LineAlignment = StringAlignment.Center;
                    }
                    else if (UtilString.Equals(VerticalAlign, "bottom"))  //垂直对齐方式居下
                    {
                        _format.LineAlignment = StringAlignment.Far;
                    }
                    else   //垂直对齐方式居上
                    {
                        _format.LineAlignment = StringAlignment.Near;
                    }
                }
                return _format;
            }
        }
    }
}
