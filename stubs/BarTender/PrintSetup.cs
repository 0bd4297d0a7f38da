// Stand-in for the BarTender print SDK (Seagull.BarTender.Print): a format's print settings.
namespace Seagull.BarTender.Print
{
    public class PrintSetup
    {
        public string PrinterName { get; set; }
    }
}
