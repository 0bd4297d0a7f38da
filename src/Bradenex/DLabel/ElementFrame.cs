/*
 * Wraps one frame definition given as a JSON string. The constructor parses it into a HashMap
 * once, and each property reads its key from that map on first access and keeps the converted
 * value. Type and the two colors are cached behind a null check, and Width and Radius behind a
 * zero check. A string that fails to parse is reported and leaves an empty map, so the getters
 * still run against it.
 */
using BradeNex.Framework.Misc;
using BradeNex.Framework.Util;
using System;
using System.Drawing;

namespace Bradenex.DLabel
{
    public class ElementFrame
    {
        private HashMap mapFrame;
        public ElementFrame(String elementFrameString)
        {
            Init(elementFrameString);
        }

        /// <summary>
        /// A parse failure is reported and falls back to an empty map, so no getter meets a null
        /// mapFrame.
        /// </summary>
        private void Init(String elementFrameString)
        {
            try
            {
                mapFrame = UtilJson.DeserializeToHashMap(elementFrameString);

            }
            catch (Exception e)
            {
                UtilMessage.ShowError(e);
                mapFrame = new HashMap();
            }
        }

        private String _type;
        public String Type
        {
            get{
                if(_type == null)
                {
                    _type = mapFrame.GetString("type");
                }
                return _type;
            }
        }

        private float _width;
        public float Width
        {
            get
            {
                // Zero doubles as the not-yet-read marker, so a width that really is 0 is parsed
                // again on each get; Radius follows the same rule.
                if (_width == 0)
                {
                    _width = Convert.ToSingle(mapFrame.GetString("width"));
                }
                return _width;
            }
        }

        private float _radius;
        public float Radius
        {
            get
            {
                if (_radius == 0)
                {
                    _radius = Convert.ToSingle(mapFrame.GetString("radius"));

                }
                return _radius;
            }
        }

        private String _foreColorHex;
        private Color _foreColor;
        public Color ForeColor
        {
            get
            {
                if (_foreColorHex == null)
                {
                    _foreColorHex = mapFrame.GetString("color");
                    _foreColor = ColorTranslator.FromHtml(_foreColorHex);
                }
                return _foreColor;
            }
        }

        private String _fillColorHex;
        private Color _fillColor;
        public Color FillColor
        {
            get
            {
                if (_fillColorHex == null)
                {
                    _fillColorHex = mapFrame.GetString("fillColor");
                    _fillColor = ColorTranslator.FromHtml(_fillColorHex);
                }
                return _fillColor;
            }
        }
    }
}
