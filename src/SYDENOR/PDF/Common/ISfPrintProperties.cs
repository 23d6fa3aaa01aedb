using System.Drawing.Printing;
using System.Runtime.InteropServices;

namespace SYDENOR.PDF.Common
{
    /// <summary>
    /// COM-Schnittstelle der Druckeinstellungen (PrintProperties).
    /// </summary>
    [ComVisible(true)]
    public interface ISfPrintProperties
    {
        /// <summary>
        /// Ermittelt Schächte und Duplex für den Drucker aus den Sf-Werten.
        /// </summary>
        void InitSfPrint(PageSettings pageSettings);
    }
}
