/*
 * Looks up paper dimensions for a named printer through System.Drawing.Printing and hands them
 * back in tenths of a millimetre. Both GetPageSize overloads build a PrintDocument, point its
 * settings at the printer and return -1 only when those settings report the printer invalid;
 * otherwise they return 1, even if no size was found. The numeric overload matches by RawKind,
 * with 0 meaning the printer's default page size, and falls back to A4. The string overload
 * matches by PaperName. Every size found passes through ConvertToTenthsOfAMillimeter before being
 * written to the ref arguments.
 */
using SYDENOR.Debug;
using System;
using System.Drawing.Printing;
using System.Runtime.InteropServices;

namespace SYDENOR.PDF.Common
{
	/// <summary>
	/// Stellt Methoden für das Ermitteln von Papierformaten bereit.
	/// </summary>
	[ComVisible(false)]
    public class Printer
	{
		/// <summary>
		/// Konvertiert Breite und Höhe von Hundertstel Inch in Zehntel Millimeter.
		/// </summary>
		/// <param name="width"></param>
		/// <param name="height"></param>
		public void ConvertToTenthsOfAMillimeter( ref int width, ref int height )
		{
			Double doubleWidth = width;
			Double doubleHeight = height;

			// PaperSize values are in hundredths of an inch; multiplying by 10 turns them into
			// thousandths, a unit PrinterUnitConvert accepts. Example: a width of 827 becomes
			// 8270, which converts to about 2100.58 tenths of a millimetre.
			doubleWidth *= 10;
			doubleHeight *= 10;

			doubleWidth = PrinterUnitConvert.Convert( doubleWidth, PrinterUnit.ThousandthsOfAnInch, PrinterUnit.TenthsOfAMillimeter );
			doubleHeight = PrinterUnitConvert.Convert( doubleHeight, PrinterUnit.ThousandthsOfAnInch, PrinterUnit.TenthsOfAMillimeter );

			// Convert.ToInt32 rounds to the nearest integer, with ties going to the even value, so
			// 2100.58 becomes 2101.
			width = System.Convert.ToInt32( doubleWidth );
			height = System.Convert.ToInt32( doubleHeight );
		}

		/// <summary>
		/// Gibt die Papiermaße eines als RawKind angegebenen Papierformates des gewünschten Druckers zurück.
		/// </summary>
		/// <param name="printerName">Name des Druckers</param>
		/// <param name="paperIndex">PaperSizeRaw</param>
		/// <param name="width">Breite</param>
		/// <param name="height">Höhe</param>
		/// <returns>1 bei Erfolg, -1 bei Drucker ungültig</returns>
		public int GetPageSize(string printerName, int paperIndex, ref int width, ref int height)
		{
            bool paperFormatFound = false;

            if (SFDebug.debug) 
			{
				SFDebug.LogDebug("GetPageSize");
				SFDebug.LogDebug("GetPageSize - Drucker: " + printerName);
				SFDebug.LogDebug("GetPageSize - PaperIndex: " + paperIndex.ToString());
			}

			PrintDocument oPrintDocument = new PrintDocument();

            oPrintDocument.PrinterSettings.PrinterName = printerName;

            // IsValid is read after PrinterName is assigned, so it reflects the requested printer
            // rather than the default one.
            if (oPrintDocument.PrinterSettings.IsValid)
            {
                // A paperIndex of 0 skips the search and takes the printer's default page
                // settings.
                if (paperIndex == 0)
                {
                    PaperSize lpPaperSize = oPrintDocument.PrinterSettings.DefaultPageSettings.PaperSize;

                    if (SFDebug.debug) 
					{
						SFDebug.LogDebug( string.Format( "GetPageSize (Default): Papername {0} RawKind {1} Width {2} Height {3}",
							lpPaperSize.PaperName, 
							lpPaperSize.RawKind, 
							lpPaperSize.Width, 
							lpPaperSize.Height ) );
                    }


                    width = lpPaperSize.Width;
                    height = lpPaperSize.Height;

                    ConvertToTenthsOfAMillimeter(ref width, ref height);

                    paperFormatFound = true;

                }
                else
                {
                    SFDebug.LogDebug("GetPageSize: Papierformat suchen");

                    // Papierformat im Drucker suchen
                    foreach (PaperSize lpPaperSize in oPrintDocument.PrinterSettings.PaperSizes)
                    {
                        if (SFDebug.debug) 
						{
							SFDebug.LogDebug( string.Format( "GetPageSize: Papername {0} RawKind {1} Width {2} Height {3}",
								lpPaperSize.PaperName, 
								lpPaperSize.RawKind, 
								lpPaperSize.Width, 
								lpPaperSize.Height ) );
						}

                        // The first PaperSize whose RawKind equals paperIndex wins; the break
                        // stops the search so later entries cannot overwrite it.
                        if (lpPaperSize.RawKind == paperIndex)
                        {
                            if (SFDebug.debug)
                            {
                                SFDebug.LogDebug("GetPageSize: Papierformat gefunden");
                            }

                            height = lpPaperSize.Height;
                            width = lpPaperSize.Width;

                            paperFormatFound = true;

                            ConvertToTenthsOfAMillimeter(ref width, ref height);

                            break;

                        }
                    }
                }

                // A width of 0 also triggers the A4 fallback, so a match or default size with zero
                // width is replaced when the printer offers A4.
                if (!paperFormatFound || width == 0)
                {
                    if (SFDebug.debug)
                    {
                        SFDebug.LogDebug("GetPageSize: Das gewünschte Papierformat wurde nicht gefunden. Gebe Format für A4 zurück.");
                    }

                    foreach (PaperSize lpPaperSize in oPrintDocument.PrinterSettings.PaperSizes)
                    {
                        // Kind, not RawKind, is compared here, so any entry the framework maps to
                        // PaperKind.A4 qualifies.
                        if (lpPaperSize.Kind == PaperKind.A4)
                        {
                            height = lpPaperSize.Height;
                            width = lpPaperSize.Width;
                            paperFormatFound = true;


                            ConvertToTenthsOfAMillimeter(ref width, ref height);

                            if (SFDebug.debug)
                            {
                                SFDebug.LogDebug("GetPageSize: A4 Format gefunden und wird zurückgegeben.");
                            }

                            return 1;
                        }
                    }
                }


                // Reached both on success and when neither the requested format nor A4 exists; in
                // the latter case width and height keep whatever the caller passed in.
                return 1;
            }
            else
            {
                if (SFDebug.debug)
                {
                    SFDebug.LogDebug("Drucker " + printerName + " ist ungültig.");
                }

                oPrintDocument = null;

                return -1;
            }
		}

        /// <summary>
        /// Gibt die Papiermaße eines als PaperName angegebenen Papierformates des gewünschten Druckers zurück.
        /// </summary>
        /// <param name="printerName">Name des Druckers</param>
        /// <param name="paperName">Papiername</param>
        /// <param name="width">Breite</param>
        /// <param name="height">Höhe</param>
        /// <returns>1 bei Erfolg, -1 bei Drucker ungültig</returns>
        public int GetPageSize(string printerName, string paperName, ref int width, ref int height)
        {
            PrintDocument printDocument = new PrintDocument();

            printDocument.PrinterSettings.PrinterName = printerName;

            if (printDocument.PrinterSettings.IsValid)
            {
                foreach (PaperSize lpPaperSize in printDocument.PrinterSettings.PaperSizes)
                {
                    // The name comparison is exact and case-sensitive, and the first matching
                    // entry is used.
                    if (lpPaperSize.PaperName == paperName)
                    {
                        height = lpPaperSize.Height;
                        width = lpPaperSize.Width;

                        ConvertToTenthsOfAMillimeter(ref width, ref height);

                        return 1;
                    }
                }
            }
            else
            {
                if (SFDebug.debug)
                {
                    SFDebug.LogDebug("Printer " + printerName + " is invalid.");
                }

                return -1;
            }

            // Reached when the printer is valid but no paper name matched; width and height are
            // then left as the caller supplied them.
            return 1;
        }
    }
}
