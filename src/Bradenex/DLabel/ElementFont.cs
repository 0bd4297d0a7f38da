/*
 * Reads one label element's font settings from a JSON string into a HashMap once, then exposes
 * each setting as a lazily parsed property that caches its value in a backing field after the
 * first read. Unread fields hold a sentinel (null, 0 or -1), so the map is only consulted while
 * the sentinel is still there. Derived members build on each other: Font combines Name, Size, Bold
 * and Italic; Brush uses Color; TextHeight falls back to LineHeight, which falls back to
 * FontHeight, which can fall back to the Font's own line spacing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

using BradeNex.Framework.Misc;

namespace Bradenex.DLabel
{
    public class ElementFont
    {
        /*
        OneLabel = <Element>...</Element>, ...

        Element = { head: <ElementHead>, [font: <ElementFont>], [frame: <ElementFrame>], position: <ElementPosition>, [image: <ElementImage>] }

        ElementHead = { name: "字符串", elementType: "text", barcodeType: "Data_Matrix", codeSet: "BASE256", characterSet: "UTF-8", minUnitWidth: 12, pureBarcode: true, gs1: true }
        ElementFont = { name: "宋体", size: "8", bold: false, italic: false, color: "#000000", wordWrap: true, fontHeight: "11", lineHeight: "11", textHeight: "12" }
        ElementFrame = { frameShape: "ERectangle", lineWidth: 2, lineStyle: "ESolid", rangeType: "ERectLikeCircle", radius: 20 }
        ElementPosition = { offsetX: "219", offsetY: "18", width: "60", height: "80", ignorePrintOffset: true, ignorePrintArea: true, lineShape: "ELSDown", barcodeDegree: "90" }
        ElementImage = { width: "60", height: "80", ignorePrintOffset: true, ignorePrintArea: true, imageFilePath: "举例: F:\\C#\\DLabel.20130920\\bin\\x64\\Debug\\data\\bradenex.jpg" }
         */

        // 保存该元素字体的参数
        private HashMap mapFont;

        //保存元素字体的构造参数
        public ElementFont(string elementFontString)
        {
            this.Init(elementFontString);
        }

        //使用元素字体数据来初始化元素字体.
        private void Init(string elementFontString)
        {
            // A parse failure is shown and leaves an empty mapFont, so the properties read their
            // defaults.
            try
            {
                //初始化mapFont对象
                mapFont = BradeNex.Framework.Util.UtilJson.DeserializeToHashMap(elementFontString);
            }
            catch (Exception exc)
            {
                BradeNex.Framework.Util.UtilMessage.ShowError(exc);
                // Swapping in an empty map keeps every getter working after a bad string, since
                // each one reads mapFont without a null check.
                mapFont = new HashMap();
            }
        }

        //保存该元素字体的名称
        private string _name = null;

        public string Name
        {
            get
            {
                if (_name == null)
                {
                    // A missing name yields "", which is then cached because it is no longer null.
                    _name = mapFont.GetString("name", "");
                }
                return _name;
            }

        }

        //保存该元素的字体大小
        private float _size = 0;

        public float Size
        {
            get
            {
                // Zero doubles as "not yet read", so a stored size of "0" is re-parsed on every
                // access; a missing size gives 10, and the sample's "8" gives 8f.
                if (_size == 0)
                {
                    // Convert.ToSingle parses with the current culture and throws FormatException
                    // on text that is not a number.
                    _size = Convert.ToSingle(mapFont.GetString("size", "10"));
                }
                return _size;
            }
        }

        //保存该元素的字体是否加粗
        private int _bold = -1;

        public bool Bold
        {
            get
            {
                if (_bold == -1)
                {
                    // The bool is stored as 1 or 0 so that -1 can keep meaning "not yet read".
                    _bold = mapFont.GetBool("bold", false) ? 1 : 0;
                }
                return _bold == 1;
            }
        }

        //保存该元素的字体是否斜体
        private int _italic = -1;

        public bool Italic
        {
            get
            {
                if (_italic == -1)
                {
                    _italic = mapFont.GetBool("italic", false) ? 1 : 0;
                }
                return _italic == 1;
            }
        }

        //保存该元素的字体的HEX颜色
        private String _colorHex = null;

        private System.Drawing.Color _color;

        public System.Drawing.Color Color
        {
            get
            {
                // The hex string, not the colour, is the cache flag, because Color is a struct
                // with no null state; once read, even an empty string stops further map lookups.
                if (_colorHex == null)
                {
                    _colorHex = mapFont.GetString("color", "");
                    if (_colorHex.Equals(""))
                    {
                        _color = System.Drawing.Color.Black;
                    }
                    else
                    {
                        // FromHtml takes values in the "#RRGGBB" form used by the sample, such as
                        // "#000000".
                        _color = System.Drawing.ColorTranslator.FromHtml(_colorHex);
                    }
                }
                return _color;
            }
        }

        //保存该元素的字体的条码颜色
        private String _barcodeColorHex = null;

        private System.Drawing.Color _barcodeColor;

        public System.Drawing.Color BarcodeColor
        {
            get
            {
                if (this._barcodeColorHex == null)
                {
                    // Reads its own "barcodeColor" key, so barcode and text colours are set
                    // independently; each is black when its key is absent or empty.
                    _barcodeColorHex = mapFont.GetString("barcodeColor", "");
                    if (_barcodeColorHex.Equals(""))
                    {
                        _barcodeColor = System.Drawing.Color.Black;
                    }
                    else
                    {
                        _barcodeColor = System.Drawing.ColorTranslator.FromHtml(_barcodeColorHex);
                    }
                }
                return _barcodeColor;
            }
        }

        //保存该元素的字体是否可换行
        private int _wordWrap = -1;
        
        public bool WordWrap
        {
            get
            {
                if (_wordWrap == -1)
                {
                    _wordWrap = mapFont.GetBool("wordWrap", false) ? 1 : 0;
                }
                return _wordWrap == 1;
            }
        }

        //保存该元素的字体对象
        private System.Drawing.Font _font = null;

        //返回元素的字体对象
        public System.Drawing.Font Font
        {
            get
            {
                if (_font == null)
                {
                    // Bold and Italic are OR-ed onto Regular, so a font marked both bold and
                    // italic gets both flags.
                    System.Drawing.FontStyle fontType = System.Drawing.FontStyle.Regular;

                    if (this.Bold)
                        fontType = fontType | System.Drawing.FontStyle.Bold;
                    if (this.Italic)
                        fontType = fontType | System.Drawing.FontStyle.Italic;

                    _font = new System.Drawing.Font(this.Name, this.Size, fontType);
                }
                return _font;
            }

            // Assigning here replaces the font that later reads return; FontHeight only consults
            // Font while _fontHeight is still -1, so a font set after FontHeight was first read
            // does not change it.
            set
            {
                _font = value;
            }
        }

        //保存该元素字体的画刷
        private System.Drawing.Brush _brush = null;

        //返回该元素字体的画刷
        public System.Drawing.Brush Brush
        {
            get
            {
                if (_brush == null)
                {
                    // The brush is made once from Color and kept, so the colour is fixed at the
                    // first Brush access.
                    _brush = new System.Drawing.SolidBrush(this.Color);
                }
                return _brush;
            }
        }
        
        //保存该元素字体的高度
        private float _fontHeight = -1;

        //返回该元素字体的高度
        public float FontHeight
        {
            get
            {
                // A missing fontHeight uses the font's own line spacing in millimetres.
                if (_fontHeight == -1)
                {
                    string fontHeight = mapFont.GetString("fontHeight", "");
                    _fontHeight = fontHeight.Equals("") ? this.Font.GetHeight(25.4f) : Convert.ToSingle(fontHeight);
                }

                return _fontHeight;
            }
        }
        
        //保存该元素字体的行高
        private float _lineHeight = -1;

        //返回该元素字体的行高
        public float LineHeight
        {
            get
            {
                if (_lineHeight == -1)
                {
                    _lineHeight = Convert.ToSingle(mapFont.GetString("lineHeight", "0"));
                    // A lineHeight that is absent or "0" falls back to FontHeight; for example
                    // fontHeight "11" with no lineHeight gives LineHeight 11.
                    if (_lineHeight == 0)
                    {
                        _lineHeight = this.FontHeight;
                    }
                }

                return _lineHeight;
            }
        }

        //保存该元素字体的文本高度
        private float _textHeight = -1;

        //返回该元素字体的文本高度
        public float TextHeight
        {
            get
            {
                if (_textHeight == -1)
                {
                    // The same fallback one level up: with textHeight and lineHeight absent and
                    // fontHeight "11", TextHeight is 11; the sample's textHeight "12" gives 12
                    // whatever the other two hold.
                    _textHeight = Convert.ToSingle(mapFont.GetString("textHeight", "0"));
                    if (_textHeight == 0)
                    {
                        _textHeight = this.LineHeight;
                    }
                }

                return _textHeight;
            }
        }

        //保存该元素字体是否是有垂直留白
        private int _hasVerticalMargin = -1;

        //返回该元素字体是否有垂直留白
        public bool HasVerticalMargin
        {
            get
            {
                if (_hasVerticalMargin == -1)
                {
                    // Any name IsEnglishFont reports, meaning one with no character in the Chinese
                    // range, counts as having a margin; a Chinese name counts only when it
                    // contains one of the listed family names.
                    if (this.IsEnglishFont || CheckFontHasVerticalMargin(this.Name))
                    {
                        _hasVerticalMargin = 1;
                    }
                    else
                    {
                        _hasVerticalMargin = -1;
                    }
                }
                return _hasVerticalMargin == 1;
            }
        }
        
        // 保存该元素的字体是否是中文字体
        private int _isChineseFont = -1;

        public bool IsChineseFont
        {
            //是中文的话返回true, 否则返回false
            get
            {
                if (_isChineseFont == -1)
                {
                    // The pattern matches any single character from U+4E00 to U+9FA5, the basic
                    // CJK ideograph block, so one such character anywhere in the name makes it
                    // Chinese.
                    _isChineseFont = Regex.IsMatch(this.Name, "[\u4e00-\u9fa5]") ? 1 : 0;
                }
                return _isChineseFont == 1;
            }
        }

        public bool IsEnglishFont
        {
            //是英文的话返回true, 否则返回false
            get
            {
                // An empty or purely Latin name is therefore treated as English.
                return !this.IsChineseFont;
            }
        }
        
        //获取垂直剧中的Margin
        //仅针对微软雅黑
        //这里是经常遇到的问题, 是微软雅黑会上下留白...
        private static List<String> lstHasMarginFont;

        //获取垂直剧中的Margin
        //仅针对微软雅黑.
        //这里是经常遇到的问题, 是微软雅黑会上下留白...
        private static bool CheckFontHasVerticalMargin(String fontName)
        {
            // The list is built on the first call and then shared by every instance, because the
            // field is static.
            if (lstHasMarginFont == null)
            {
                lstHasMarginFont = new List<string>() { "微软雅黑", "思源" };
            }
            for (int i = 0; i < lstHasMarginFont.Count; i++)
            {
                // IndexOf does a substring match, so any family name that contains a listed entry,
                // such as a longer variant of it, also counts.
                if (fontName.IndexOf(lstHasMarginFont[i]) >= 0)
                {
                    return true;
                }
            }
            return false;
        }

    }
}
