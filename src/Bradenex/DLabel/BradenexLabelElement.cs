using System;
using System.Text;

using BradeNex.Framework.Misc;

namespace Bradenex.DLabel
{
    /// <summary>
    /// One label element assembled from stored key-value data: a required head and position,
    /// optional font and frame, and image settings only for image elements.
    /// </summary>
    public class BradenexLabelElement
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

        public ElementHead head = null;

        public ElementFont font = null;

        public ElementFrame frame = null;

        public ElementPosition position = null;

        public ElementImage image = null;

        public string Value = "";

        public string Text = "";

        public BradenexLabelElement(HashMap map)
        {
            this.InitElement(map);
        }

        /// <summary>
        /// Any exception while building the parts is shown to the user and not rethrown, so the
        /// constructor still returns and the parts not yet built stay null.
        /// </summary>
        private void InitElement(HashMap map)
        {
            try
            {
                // The head is built first because its element type decides below whether image
                // settings are read.
                this.head = new ElementHead(map.GetString("head", ""));

                string headType = head.ElementType;

                this.font = new ElementFont(map.GetString("font", ""));

                this.frame = new ElementFrame(map.GetString("frame", ""));

                this.position = new ElementPosition(map.GetString("position", ""));

                // Image settings are read only when the head type is "image"; for every other type
                // image stays null.
                if (BradeNex.Framework.Util.UtilString.Equals(headType, "image"))
                {
                    this.image = new ElementImage(map.GetString("image", ""));
                }
            }
            catch (Exception exc)
            {
                BradeNex.Framework.Util.UtilMessage.ShowError(exc);
            }
        }

        /// <summary>
        /// Reads through head, so it throws if head was never built.
        /// </summary>
        public string Name
        {
            get
            {
                return this.head.Name;
            }
        }
    }
}
