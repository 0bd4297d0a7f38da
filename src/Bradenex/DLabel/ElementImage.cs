/*
 * Wraps one image element given as a JSON string, exposing its url and deformation and a lazily
 * loaded Image. The Image getter keeps a local copy of each remote image in the label image
 * folder, named by the MD5 of the url plus its extension. It downloads that file only when it is
 * absent, then loads the image from disk. Setting Url drops the cached Image, so the next get
 * repeats these steps.
 */
using BradeNex.Framework.Misc;
using BradeNex.Framework.Util;
using BrireNor.Config;
using System;
using System.Drawing;
using System.IO;

namespace Bradenex.DLabel
{
    public class ElementImage
    {
        public HashMap mapImage;
        public ElementImage(String elementImageString)
        {
            Init(elementImageString);
        }

        /// <summary>
        /// A string that fails to parse is reported and replaced by an empty map, so the getters
        /// still have a map to read.
        /// </summary>
        private void Init(String elementImageString)
        {
            try
            {
                mapImage = UtilJson.DeserializeToHashMap(elementImageString);

            }
            catch (Exception e){
                UtilMessage.ShowError(e);
                mapImage = new HashMap();
            }
        }

        private String _url;
        public String Url
        {
            get
            {
                if (_url == null)
                {
                    _url = mapImage.GetString("url");
                }
                return _url;
            }
            set
            {
                _url = value;
                // Changing the URL disposes the cached image, so the next get reloads it.
                if (_image != null) _image.Dispose();
                _image = null;
            }
        }
        
        private String _deformation;
        public String Deformation
        {
            get
            {
                if (_deformation == null)
                {
                    _deformation = mapImage.GetString("deformation");
                }
                return _deformation;
            }
        }

        private Image _image;
        public Image Image
        {
            get
            {
                if (_image == null)
                {
                    try
                    {
                        // An empty url, or any exception while downloading or loading, yields a
                        // 1×1 bitmap instead of null, and the error goes to the log.
                        if (!Url.Equals(""))
                        {
                            String url = Url;
                            String filename, extname;
                            // The file name is the MD5 of the whole url followed by its extension,
                            // so the same url always maps to the same cached file and different
                            // urls get different files.
                            extname = UtilFile.GetExtName(url);
                            filename = UtilSecurity.MD5(url) + extname;
                            String localImageFile = UtilFile.Combine(ProjectConfig.LabelImagePath, filename);
                            if (! File.Exists(localImageFile))
                            {
                                UtilUrl.DownloadFile(url, localImageFile);
                            }

                            if (!File.Exists(localImageFile))
                            {
                                return Image.FromStream(null);
                            }
                            _image = Image.FromFile(localImageFile);
                        }
                        else
                        {
                            _image = new Bitmap(1, 1);
                        }
                    }
                    catch (Exception e)
                    {
                        _image = new Bitmap(1, 1);
                        Log.Error(e);
                    }
                }
                return _image;
            }
        }
    }
}
