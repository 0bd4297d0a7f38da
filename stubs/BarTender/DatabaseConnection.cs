// Stand-in for the BarTender print SDK (Seagull.BarTender.Print): a database of a format.
namespace Seagull.BarTender.Print
{
    public abstract class DatabaseConnection
    {
    }
}
