// Stand-in for the BarTender print SDK (Seagull.BarTender.Print): an export resolution in dpi.
namespace Seagull.BarTender.Print
{
    public class Resolution
    {
        public int Dpi { get; private set; }

        public Resolution(int dpi)
        {
            Dpi = dpi;
        }
    }
}
