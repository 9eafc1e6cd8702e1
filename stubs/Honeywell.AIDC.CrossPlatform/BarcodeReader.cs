// Stand-in for Honeywell's Honeywell.AIDC.CrossPlatform scanner SDK: the namespace MainActivity imports (the reader
// itself comes with the scanner work).
namespace Honeywell.AIDC.CrossPlatform
{
    public class BarcodeReader
    {
    }
}
