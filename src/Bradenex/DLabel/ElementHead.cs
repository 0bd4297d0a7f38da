using System;
using System.Text;

using BradeNex.Framework.Misc;

namespace Bradenex.DLabel
{
    /// <summary>
    /// Head settings of one element, parsed from a JSON string. Each property reads its key on
    /// first access and keeps the result.
    /// </summary>
    public class ElementHead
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

        //保存该元素的Head信息
        private HashMap mapHead;

        public ElementHead(string elementHeadString)
        {
            this.Init(elementHeadString);
        }

        //使用元素数据来初始化元素
        private void Init(string elementHeadString)
        {
            // A parse failure is shown and leaves an empty mapHead, so the properties read their
            // defaults.
            try
            {
                //初始化mapHead对象
                mapHead = BradeNex.Framework.Util.UtilJson.DeserializeToHashMap(elementHeadString);
            }
            catch (Exception exc)
            {
                BradeNex.Framework.Util.UtilMessage.ShowError(exc);
                mapHead = new HashMap();
            }
        }

        /// <summary>
        /// 保存该元素在编辑器设计时所填写的标签名
        /// </summary>
        private string _name = null;

        public string Name
        {
            get
            {
                // null marks "not read yet"; once read, a missing key is cached as "" and not
                // looked up again.
                if (_name == null)
                {
                    _name = mapHead.GetString("name", "");
                }
                return _name;
            }
        }

        /// <summary>
        /// 保存该元素的类型
        /// </summary>
        private string _elementType = null;

        public string ElementType
        {
            get
            {
                if (_elementType == null)
                {
                    _elementType = mapHead.GetString("elementType", "");
                }

                return _elementType;
            }
        }

        /// <summary>
        /// 保存该元素的条码类型, ElementType = image/barcode时, 才有该值
        /// </summary>
        private string _barcodeType = null;

        public string BarcodeType
        {
            get
            {
                if (_barcodeType == null)
                {
                    _barcodeType = mapHead.GetString("barcodeType", "");
                }

                return _barcodeType;
            }
        }

        /// <summary>
        /// 保存该元素的编码方式
        /// </summary>
        private string _codeSet = null;

        public string CodeSet
        {
            get
            {
                if (_codeSet == null)
                {
                    _codeSet = mapHead.GetString("codeSet", "");
                }

                return _codeSet;
            }
        }

        /// <summary>
        /// 保存该元素的字符集
        /// </summary>
        private string _characterSet = null;

        public string CharacterSet
        {
            get
            {
                if (_characterSet == null)
                {
                    _characterSet = mapHead.GetString("characterSet", "");
                }

                return _characterSet;
            }
        }

        /// <summary>
        /// 保存该元素的最小条宽, ElementType = barcode时, 才有该值
        /// </summary>
        private int _minUnitWidth = -1;

        /// <summary>
        /// -1 marks "not read yet". A missing key yields 0, which is then cached like any other
        /// value.
        /// </summary>
        public int MinUnitWidth
        {
            get
            {
                if (_minUnitWidth == -1)
                {
                    _minUnitWidth = mapHead.GetInt("minUnitWidth", 0);
                }

                return _minUnitWidth;
            }
        }

        /// <summary>
        /// 保存该条码不可含有可视字符(标签文本或条码值文本), ElementType = barcode时, 才有该值
        /// </summary>
        private int _pureBarcode = -1;

        /// <summary>
        /// Booleans are cached as ints so that -1 can mean "not read yet", 1 true and 0 false.
        /// </summary>
        public bool IsPureBarcode
        {
            get
            {
                if (_pureBarcode == -1)
                {
                    _pureBarcode = mapHead.GetBool("pureBarcode", false) ? 1 : 0;
                }

                return _pureBarcode == 1;
            }
        }

        /// <summary>
        /// 保存解析到的该条码是否为GS1条码. ElementType = barcode时, 才有该值
        /// </summary>
        private int _gs1 = -1;

        public bool IsGS1
        {
            get
            {
                if (_gs1 == -1)
                {
                    _gs1 = mapHead.GetBool("gs1", false) ? 1 : 0;
                }

                return _gs1 == 1;
            }
        }

        /// <summary>
        /// -1 means not worked out yet, 1 means a two-dimensional type.
        /// </summary>
        private int _barcode2D = -1;

        //该元素是否是一维条码
        public bool IsBarcode1D
        {
            get
            {
                // Anything not recognised as 2D counts as 1D, including an empty or unknown
                // barcode type.
                return !IsBarcode2D;
            }
        }

        //该元素是否是二维条码
        public bool IsBarcode2D
        {
            get
            {
                if (_barcode2D == -1)
                {
                    // Only these three type names count as 2D. The comparison uses the names
                    // exactly as written here, so the result depends on how UtilString.Equals
                    // treats case.
                    if (BradeNex.Framework.Util.UtilString.Equals(BarcodeType, "QR_CODE")
                        || BradeNex.Framework.Util.UtilString.Equals(BarcodeType, "DATA_MATRIX")
                        || BradeNex.Framework.Util.UtilString.Equals(BarcodeType, "PDF_417")
                    )
                    {
                        _barcode2D = 1;
                    }
                }

                return _barcode2D == 1;
            }
        }
    }
}
