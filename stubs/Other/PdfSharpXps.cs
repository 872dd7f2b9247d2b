// Stand-in for PdfSharp.Xps (not served here): no XPS-to-PDF converter is available on this machine, so Convert throws NotSupportedException.
using System;

namespace PdfSharp.Xps
{
    public static class XpsConverter
    {
        public static void Convert(string xpsFilename, string pdfFilename, int docInd)
        {
            throw new NotSupportedException("No XPS-to-PDF converter is available here: " + xpsFilename + " was not converted to " + pdfFilename + ".");
        }
    }
}
