// Stand-in for the BarTender print SDK (Seagull.BarTender.Print), a host program that is not on
// this machine. Only the members that Dalreza.BarTender.FormBarTenderPreview calls are here.
using System;

namespace Seagull.BarTender.Print
{
    /// <summary>
    /// The print engine: opens label formats.
    /// </summary>
    public class Engine : IDisposable
    {
        public Documents Documents { get; private set; }

        public Engine(bool startEngine)
        {
            Documents = new Documents();
        }

        public void Dispose()
        {
        }
    }
}
