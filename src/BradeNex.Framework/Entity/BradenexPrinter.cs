/*
 * Plain settings holder with no logic: string properties default to null, Port to 0, and
 * IgnoreHeader, AutoClear and AutoPrint to false when not set.
 */
namespace BradeNex.Framework.Entity
{
    /// <summary>
    /// 专用打印设备，来自 config\printer.ini 的 JSON 数组
    /// </summary>
    public class BradenexPrinter
    {
        public string Name { get; set; }
        /// <summary>
        /// File, VideoJet, Hans, GXY
        /// </summary>
        public string Brand { get; set; }
        public string Model { get; set; }
        public string DataFormat { get; set; }
        public string Path { get; set; }
        public string FileType { get; set; }
        public string Separator { get; set; }
        public bool IgnoreHeader { get; set; }
        public string CharSet { get; set; }
        public string Ip { get; set; }
        public int Port { get; set; }
        public bool AutoClear { get; set; }
        public bool AutoPrint { get; set; }
    }
}
