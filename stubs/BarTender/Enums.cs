// Stand-in for the BarTender print SDK (Seagull.BarTender.Print): the option values that
// FormBarTenderPreview passes.
namespace Seagull.BarTender.Print
{
    public enum ImageType { PNG }

    public enum ColorDepth { ColorDepth24bit }

    public enum OverwriteOptions { DoNotOverwrite, Overwrite }

    public enum Result { Success, Failure }
}
