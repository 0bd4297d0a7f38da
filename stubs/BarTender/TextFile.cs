// Stand-in for the BarTender print SDK (Seagull.BarTender.Print): a text file (CSV) database.
namespace Seagull.BarTender.Print
{
    public class TextFile : DatabaseConnection
    {
        public string FileName { get; set; }
    }
}
