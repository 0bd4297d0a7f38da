// Stand-in for the BarTender print SDK (Seagull.BarTender.Print): a format's databases. Every
// format opened here has one text file database.
using System.Collections.Generic;

namespace Seagull.BarTender.Print
{
    public class DatabaseConnections : List<DatabaseConnection>
    {
        internal DatabaseConnections()
        {
            Add(new TextFile());
        }
    }
}
