// Stand-in for the BarTender print SDK (Seagull.BarTender.Print): the engine's open formats.
using System.IO;

namespace Seagull.BarTender.Print
{
    public class Documents
    {
        /// <summary>
        /// Opens a label format file; a missing file throws.
        /// </summary>
        public LabelFormatDocument Open(string fileName)
        {
            if (!File.Exists(fileName)) throw new FileNotFoundException("Label format not found: " + fileName, fileName);
            return new LabelFormatDocument(fileName);
        }
    }
}
