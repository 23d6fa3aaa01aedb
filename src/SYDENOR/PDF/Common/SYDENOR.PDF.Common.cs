/*
 * Prints a PDF file to a Windows printer, with control over paper trays, copies, duplex and
 * colour. PrintPDF opens the document, checks the printer, lets PrintProperties.InitSfPrint turn
 * the configured tray numbers into PaperSource objects, and may show a print dialog before it
 * starts one or two print jobs. For every page, PrintQueryPageSettings runs first to choose the
 * tray and orientation, and then PrintPage draws the page onto the printer's device context. Both
 * handlers share the page cursor m_currentPageIndex and the cached Dimension, so a page's geometry
 * is only worked out again when its size differs from the page before it.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using SYDENOR.Debug;
using PDFXCoreAPI;
using System.Runtime.InteropServices;

namespace SYDENOR.PDF.Common
{
    #region Document

    /// <summary>
    /// Keeps per-job state (page collection, page cursor, properties, copy counter) in fields, so
    /// one instance should drive one PrintPDF call at a time.
    /// </summary>
    [ComVisible(false)]
    public class PrintPDFFile
    {
        /// <summary>
        /// Render flags passed unchanged to every IPXC_Page.DrawToDevice call.
        /// </summary>
        private static readonly uint flags = 17;

        /// <summary>
        /// Caches the size of the last page queried and the drawing geometry worked out for it, so
        /// pages of equal size reuse the same rectangles and render context.
        /// </summary>
        private class Dimension
        {
            /// <summary>
            /// Page width and height as read from IPXC_Page.GetDimension, in PDF points (1/72
            /// inch), as the /72*100 conversion in PrintPage shows.
            /// </summary>
            public double page_w;
            public double page_h;
            /// <summary>
            /// Set by PrintQueryPageSettings only when the size changed; when the size is the same,
            /// the value from the earlier page stays in effect and PrintPage rotates by it.
            /// </summary>
            public bool landscape;
            /// <summary>
            /// Result of the last Equals call; PrintPage reads it to decide between reusing the
            /// cached geometry and working it out again.
            /// </summary>
            public bool equals;

            /// <summary>
            /// Render context, target rectangle and device clip rectangle built by PrintPage, then
            /// reused while equals stays true.
            /// </summary>
            public IPXC_OCContext pROpt;
            public PXC_Rect rcAR;
            public tagRECT adjustedRect;

            public Dimension(double page_w, double page_h)
            {
                this.page_w = page_w;
                this.page_h = page_h;
            }

            /// <summary>
            /// Compares the size exactly, records the result in equals and adopts the new size when
            /// it differs. Example: cached 595x842, called with 842x595 gives false and stores
            /// 842x595, so a second call with 842x595 gives true.
            /// </summary>
            public bool Equals(double page_w, double page_h)
            {
                equals = this.page_w.Equals(page_w) && this.page_h.Equals(page_h);
                if (!equals)
                {
                    this.page_w = page_w;
                    this.page_h = page_h;
                }
                return equals;
            }
        }

        /// <summary>
        /// PDF core and auxiliary instances from the caller; only read here, for opening files,
        /// creating render contexts and matrix math.
        /// </summary>
        private readonly PXC_Inst g_Inst;
        private readonly IAUX_Inst g_AUX;
        /// <summary>
        /// Page collection of the document being printed; set in PrintPDF and indexed by both print
        /// event handlers.
        /// </summary>
        private IPXC_Pages Pages;
        /// <summary>
        /// Zero-based index of the page the next QueryPageSettings/PrintPage pair handles; PrintPDF
        /// sets it to FromPage before each Print call and PrintPage advances it.
        /// </summary>
        private uint m_currentPageIndex;

        private PrintProperties printProperties;
        // Art des Schachtwechsels
        // false: bei jeder Kopie
        // true: nur 2 x bei Schachtdefinition mit verschiedenen Schächten
        private bool schachtwechsel;
        // Schachtwechsel bei Kopie: aktuell bearbeitetes Exemplar
        private int exemplar;

        /// <summary>
        /// Created lazily by the first PrintQueryPageSettings call and never reset, so it carries
        /// over between PrintPDF calls on the same instance.
        /// </summary>
        private Dimension dimension;

        private IPXC_Document OpenPDFFile(String PDFDoc)
        {
            // Returns the document that the PDF core opens from the path; any failure is thrown to
            // PrintPDF, which logs it and returns -1.
            return (IPXC_Document)g_Inst.OpenDocumentFromFile(PDFDoc, null, null, 0, 0);
        }


        public PrintPDFFile(ref PXC_Inst a_g_Inst, ref IAUX_Inst a_g_AUX)
        {
            g_Inst = a_g_Inst;
            g_AUX = a_g_AUX;
        }

        /// <summary>
        /// Returns 1 after printing or after the user cancels the dialog, and -1 when the file or
        /// g_Inst is missing, no valid printer is found, or an exception occurs. The opened
        /// document is closed in every case once opening has succeeded.
        /// </summary>
        public int PrintPDF(string pdfDoc, PrintProperties printProperties)
        {
            int result = 0;

            IPXC_Document pPDFDoc = null;
            string logCtxt = "";
            if (SFDebug.debug)
            {
                // The context prefix is only built when debugging; otherwise log lines start with
                // an empty prefix.
                logCtxt = string.Format("PrintPDF({0}, {1}) ", pdfDoc, printProperties);
            }
            this.printProperties = printProperties;
            // Resets the tray-change mode and the copy counter so that a previous run on this
            // instance does not affect this job.
            this.schachtwechsel = false;
            exemplar = 0;
            if (!System.IO.File.Exists(pdfDoc))
            {
                if (SFDebug.debug)
                {
                    SFDebug.LogDebug(logCtxt + "Datei existiert nicht.");
                }
                return -1;
            }
            if (g_Inst == null)
            {
                if (SFDebug.debug)
                {
                    SFDebug.LogDebug(logCtxt + "g_Inst nicht initialisiert.");
                }
                return -1;
            }
            try
            {
                // Open PDF-Document
                pPDFDoc = OpenPDFFile(pdfDoc);

                // retrieve the page series object from the document object
                Pages = pPDFDoc.Pages;

                // Anzahl der Seiten
                if (SFDebug.debug)
                {
                    SFDebug.LogDebug(logCtxt + Pages.Count);
                }
                // Defaults to printing every page, with zero-based inclusive bounds: a 5-page
                // document gives FromPage 0 and ToPage 4. Printdialog may narrow this range later.
                printProperties.FromPage = 0;
                printProperties.ToPage = Convert.ToInt32(Pages.Count) - 1;
                m_currentPageIndex = 0;

                PrintDocument pd = new PrintDocument ();
                // StandardPrintController prints without showing the status dialog of the default
                // controller.
                pd.PrintController = new StandardPrintController();
                pd.Dispose();

                // Both handlers read the fields set above; QueryPageSettings runs before each
                // PrintPage for the same m_currentPageIndex.
                pd.PrintPage += new PrintPageEventHandler(this.PrintPage);
                pd.QueryPageSettings += new QueryPageSettingsEventHandler(this.PrintQueryPageSettings);

                pd.DocumentName = printProperties.PrintDocName;

                // Printer setzen
                if (pd.PrinterSettings.PrinterName != printProperties.PrinterName)
                {
                    // PrinterName verwenden (Standard oder übergebener)
                    string PrinterName = pd.PrinterSettings.PrinterName;
                    // Tries the requested printer first. If it is invalid, the printer that was
                    // active before is restored, and only when that is invalid too does the method
                    // stop with a warning.
                    pd.PrinterSettings.PrinterName = printProperties.PrinterName;


                    // Wenn wir kein gültigen Drucker haben, wie setzen den Ursprünglichen wieder
                    // Drucker
                    if (!pd.PrinterSettings.IsValid)
                    {
                        pd.PrinterSettings.PrinterName = PrinterName;
                        // Sollte wieder kein gueltiger Drucker sein, so den ersten nehmen.
                        if (!pd.PrinterSettings.IsValid)
                        {
                            System.Windows.Forms.MessageBox.Show(
                                string.Format("Der angegebene Drucker \"{0}\" kann nicht gefunden werden und es ist kein Standarddrucker in Windows festgelegt!"
                                , printProperties.PrinterName)
                                , "Warnung");
                            // Returning inside the try still runs the finally block, so the
                            // document gets closed.
                            return -1;
                        }
                    }
                }
                // Resolves the tray numbers into PaperSource objects on the document's default
                // page settings and maps SfDuplex to Duplexdruck/Duplex; the duplex and colour
                // checks below depend on this having run.
                printProperties.InitSfPrint(pd.DefaultPageSettings);

                // Duplex is only applied when it was requested and the printer reports duplex
                // support; otherwise the driver setting stays.
                if (printProperties.Duplexdruck && pd.PrinterSettings.CanDuplex)
                {
                    pd.PrinterSettings.Duplex = printProperties.Duplex;
                }
                if (printProperties.Farbe > 0 && pd.PrinterSettings.SupportsColor)
                {
                    // Farbe 1 asks for colour and any other positive value for monochrome; 0 or
                    // less leaves the driver default. Both the printer defaults and the document
                    // defaults are set.
                    pd.PrinterSettings.DefaultPageSettings.Color = (printProperties.Farbe == 1);
                    pd.DefaultPageSettings.Color = (printProperties.Farbe == 1);
                }

                // wird unten auf true gesetzt, wenn die erste Seite bei Kopie auf Schacht 1 erfolgt.
                printProperties.Kopie = false;
                // Wenn Anzahl Exemplare > 1 und Kopiedruck, dann wird zuerst ein Exemplar gesendet,
                // falls OK gedrueckt wurde. Danach wird erst das "Kopie-PrintDocument" gestartet.
                if (printProperties.Exemplare > 1 & printProperties.Kopiejob == "J")
                {
                    // Copy-job mode: one dialog answer controls both jobs, and cancelling skips
                    // all printing.
                    if (Printdialog(pd))
                    {
                        // Kopiedruck 2 leaves out the separate original pass, so only the copy job
                        // below is printed, carrying all copies.
                        if (printProperties.Kopiedruck != 2)
                        {
                            // Start
                            m_currentPageIndex = (uint)printProperties.FromPage;
                            // Original pass: Kopie is false, so the original trays apply and one
                            // copy is sent.
                            pd.Print();
                        }
                        // Ab jetzt Kopie (1. Seite auf separatem Schacht)
                        printProperties.Kopie = true;
                        // The page cursor must be rewound because the first job left it past
                        // ToPage.
                        m_currentPageIndex = (uint)printProperties.FromPage;
                        if (printProperties.Schacht2 != null)
                        {
                            // Uses the copy tray as the job default; when trays are defined,
                            // PrintQueryPageSettings still sets the tray for each page.
                            pd.DefaultPageSettings.PaperSource = printProperties.Schacht2;
                        }
                        if (printProperties.Kopiedruck != 2)
                        {
                            // The original pass already produced one copy. Example: Exemplare 3
                            // gives 2 copies here.
                            pd.PrinterSettings.Copies = (short)(printProperties.Exemplare - 1);
                        }
                        else
                        {
                            // oder alle Exemplare, wenn User OK gedrueckt hat
                            pd.PrinterSettings.Copies = printProperties.Exemplare;
                        }
                        // Sortierung "J" turns on collated copies; any other value prints
                        // uncollated.
                        pd.PrinterSettings.Collate = (printProperties.Sortierung == "J");
                        pd.Print();
                    }
                }
                else
                {
                    // When the tray must change between copies, the copies are not left to the
                    // driver; PrintPage repeats the page range once for each copy inside a single
                    // job instead.
                    if (!SchachtwechselErforderlich())
                    {
                        pd.PrinterSettings.Copies = printProperties.Exemplare;
                        pd.PrinterSettings.Collate = (printProperties.Sortierung == "J");
                    }
                    if (Printdialog(pd))
                    {
                        m_currentPageIndex = (uint)printProperties.FromPage;
                        pd.Print();
                    }
                }
                result = 1;
            }
            catch (Exception ex)
            {
                // Errors are logged whether or not debug is on, and the method returns -1 instead
                // of throwing.
                SFDebug.LogDebug(logCtxt + "Es ist ein Fehler aufgetreten.");
                SFDebug.LogDebug(logCtxt + "e.Message: " + ex.Message);
                SFDebug.LogDebug(logCtxt + "e.InnerException: " + ex.InnerException);
                SFDebug.LogDebug(logCtxt + "e.StackTrace: " + ex.StackTrace);
                result = -1;
            }
            finally
            {
                pPDFDoc?.Close(0);
            }
            return result;
        }
 

        /// <summary>
        /// Pruefen, ob ein Schachtwechsel erforderlich ist.
        /// </summary>
        private bool SchachtwechselErforderlich()
        {
            // Recomputed on every call and also stored in the field that PrintPage checks to
            // decide whether to repeat the page range.
            schachtwechsel = false;
            // Only matters when at least one tray is configured and more than one copy is wanted;
            // otherwise no tray change is needed.
            if (printProperties.SchachtDefiniert() && printProperties.Exemplare > 1)
            {
                // wenn Kopiedaten bei 1. Seite auch auf Kopieschacht, dann nicht
                // Wechselbedingung aufgrund Kopie
                schachtwechsel = (!printProperties.SchachtSeite1BeiKopie)
                    // und der wird auch wieder gesetzt.
                    && (printProperties.SchachtSeite1 != null);

                // Wechselbedindung wegen Schachtwechsel?
                if (!schachtwechsel)
                {
                    // Second reason: original and copy trays differ. Example: Schacht1 RawKind 257
                    // and Schacht2 RawKind 258 give true; equal RawKinds give false.
                    schachtwechsel = !(printProperties.Schacht2.RawKind == printProperties.Schacht1.RawKind);
                }
                if (SFDebug.debug)
                {
                    SFDebug.LogDebug("Schachtwechsel erforderlich: " + schachtwechsel.ToString());
                }
            }
            return schachtwechsel;
        }

        /// <summary>
        /// Returns true straight away when Dialog is off. With the dialog it returns true only on
        /// OK and copies the user's choices back into printProperties.
        /// </summary>
        private bool Printdialog(PrintDocument Document)
        {
            if (printProperties.Dialog)
            {
                PrintDialog printDialog = new PrintDialog();
                printDialog.Document = Document;
                // The dialog edits the document's own PrinterSettings, so the printer, range and
                // copies chosen by the user take effect on the same PrintDocument.
                printDialog.Document.PrinterSettings = Document.PrinterSettings;


                printDialog.UseEXDialog = true;
                // "alle" Button aktiv (wird gleich eh ueberschrieben)
                printDialog.AllowSomePages = true;
                // "aktuelle Seite" Radiobutton nicht aktiv
                printDialog.AllowCurrentPage = false;
                // "Auswahl" Radiobutton nicht aktiv
                printDialog.AllowSelection = false;
                printDialog.PrinterSettings.MinimumPage = 1;
                // The dialog works with one-based page numbers over the whole document; they are
                // turned back into zero-based values after OK.
                printDialog.PrinterSettings.MaximumPage = Convert.ToInt32(Pages.Count);
                printDialog.PrinterSettings.FromPage = 1;
                printDialog.PrinterSettings.ToPage = Convert.ToInt32(Pages.Count);
                // isPrintToFile() immer false
                printDialog.AllowPrintToFile = false;

                if (printDialog.ShowDialog() == DialogResult.OK)
                {
                    // When the user picked another printer, the resolved tray objects belong to
                    // the old printer and are cleared, so the printer defaults are used.
                    if (Document.PrinterSettings.PrinterName != printProperties.PrinterName)
                    {
                        printProperties.ResetSchachtsteuerung();
                    }
                    printProperties.Exemplare = printDialog.PrinterSettings.Copies;
                    // Turns the one-based dialog range into zero-based bounds. Example: pages 2 to
                    // 3 become FromPage 1 and ToPage 2.
                    printProperties.FromPage = Document.PrinterSettings.FromPage - 1;
                    printProperties.ToPage = Document.PrinterSettings.ToPage - 1;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        #region PrintDocument.PrintQueryPageSettings

        /// <summary>
        /// Before each page is printed, chooses the paper tray and, when the page size differs from
        /// the previous page, decides whether the page counts as landscape. The result goes into
        /// the shared Dimension for PrintPage.
        /// </summary>
        private void PrintQueryPageSettings(Object sender, QueryPageSettingsEventArgs e)
        {
            string logCtxt = "";
            if (SFDebug.debug)
            {
                logCtxt = string.Format("PrintQueryPageSettings Page {0} ", m_currentPageIndex);
                SFDebug.LogDebug(logCtxt);
            }
            IPXC_Page currentPage = Pages[m_currentPageIndex];

            // Tray rules: in the original pass, page index 0 uses SchachtSeite1 and the rest use
            // Schacht1. In the copy pass, the rest use Schacht2, and page index 0 uses
            // SchachtSeite1 only when SchachtSeite1BeiKopie is set.
            if (printProperties.SchachtDefiniert())
            {
                if (printProperties.Kopie)
                {
                    if (printProperties.SchachtSeite1BeiKopie && m_currentPageIndex == 0)
                    {
                        e.PageSettings.PaperSource = printProperties.SchachtSeite1;
                    }
                    else
                    {
                        e.PageSettings.PaperSource = printProperties.Schacht2;
                    }
                }
                else
                {
                    if (m_currentPageIndex == 0)
                    {
                        e.PageSettings.PaperSource = printProperties.SchachtSeite1;
                    }
                    else
                    {
                        e.PageSettings.PaperSource = printProperties.Schacht1;
                    }
                }
            }

            // query size of page being printed
            double page_w, page_h;
            currentPage.GetDimension(out page_w, out page_h);
            // The first page sets up the cache; later pages update it and set equals, which the
            // block below and PrintPage read.
            if (dimension == null)
            {
                dimension = new Dimension(page_w, page_h);
            }
            else
            {
                dimension.Equals(page_w, page_h);
            }

            if (SFDebug.debug)
            {
                SFDebug.LogDebug(logCtxt + " page_w: " + page_w.ToString() + " page_h: " + page_h.ToString());
            }
            // Orientation is only worked out again on a size change; equal sizes keep the
            // landscape flag already stored.
            if (!dimension.equals)
            {
                if (SFDebug.debug)
                {
                    SFDebug.LogDebug(String.Format("e.PageSettings.Landscape {0}", e.PageSettings.Landscape));
                }

                if (SFDebug.debug)
                {
                    SFDebug.LogDebug(String.Format("e.PageSettings.PaperSize.PaperName {0}", e.PageSettings.PaperSize.PaperName));
                }

                if (SFDebug.debug)
                {
                    SFDebug.LogDebug(String.Format("e.PageSettings.PrinterSettings {0}", e.PageSettings.PrinterSettings));
                }

                if (SFDebug.debug)
                {
                    SFDebug.LogDebug(String.Format("e.PageSettings.PaperSize.Height {0}", e.PageSettings.PaperSize.Height));
                }

                if (SFDebug.debug)
                {
                    SFDebug.LogDebug(String.Format("e.PageSettings.PaperSize.Width {0}", e.PageSettings.PaperSize.Width));
                }

                // compare page_w and page_h
                double page_w_compare = Math.Round(page_w);
                // Rounding to whole points lets sizes with small fractions still match the fixed
                // size checked below.
                double page_h_compare = Math.Round(page_h);

                if (SFDebug.debug)
                {
                    SFDebug.LogDebug(logCtxt + String.Format("page_w_compare: {0} page_h_compare: {1} ", page_w_compare, page_h_compare));
                }

                // A5 Layout
                if (page_w_compare == 595 && page_h_compare == 420)
                {
                    if (SFDebug.debug)
                    {
                        SFDebug.LogDebug(logCtxt + "Papierformat A5");
                    }
                    dimension.landscape = false;
                    e.PageSettings.Landscape = false;
                }
                else if (page_w > page_h)
                {
                    if (SFDebug.debug)
                    {
                        SFDebug.LogDebug(String.Format("page_w: {0} page_h: {1} => Landscape", page_w, page_h));
                    }

                    dimension.landscape = true;
                }
                else
                {
                    if (SFDebug.debug)
                    {
                        SFDebug.LogDebug(String.Format("page_w: {0} page_h: {1} => Portrait", page_w, page_h));
                    }

                    dimension.landscape = false;
                }
            }
            if (SFDebug.debug)
            {
                SFDebug.LogDebug(logCtxt + " Ende");
            }
        }

        #endregion

        #region document.PrintPage

        /// <summary>
        /// Draws the current page onto the printer graphics, fitted into the printable area, and
        /// then moves the page cursor on. When the page size is the same as before, it reuses the
        /// rectangles and render context cached in Dimension.
        /// </summary>
        private void PrintPage(Object sender, PrintPageEventArgs ev)
        {
            string logCtxt = "";
            if (SFDebug.debug)
            {
                logCtxt = string.Format("PrintpageStart Seite {0} ", m_currentPageIndex.ToString());
                SFDebug.LogDebug(logCtxt);
            }

            IPXC_Page currentPage = Pages[m_currentPageIndex];

            // Same size as the previous page: only the rotation has to be set, because rcAR,
            // adjustedRect and pROpt still hold the previous page's values.
            if (dimension.equals)
            {
                if (dimension.landscape)
                {
                    currentPage.Rotation = 270;

                    if (SFDebug.debug)
                    {
                        SFDebug.LogDebug(logCtxt + "dimension.landscape page.Rotation = 270 durch equals");
                    }
                }
            }
            else
            {
                double page_h;
                double page_w;
                if (dimension.landscape)
                {
                    // For landscape pages, width and height are swapped so the 270-degree rotated
                    // page is fitted as an upright shape.
                    page_w = dimension.page_h;
                    page_h = dimension.page_w;
                    currentPage.Rotation = 270;

                    if (SFDebug.debug)
                    {
                        SFDebug.LogDebug(logCtxt + "page.Rotation = 270");
                    }
                }
                else
                {
                    page_w = dimension.page_w;
                    page_h = dimension.page_h;
                }

                // Converts PDF points to hundredths of an inch, the unit of PaperSize. Example:
                // 595 pt becomes 595/72*100 ≈ 826.4.
                page_h = page_h / 72 * 100;
                page_w = page_w / 72 * 100;

                if (SFDebug.debug)
                {
                    SFDebug.LogDebug(logCtxt + "ev.PageSettings.Landscape.ToString(): " + ev.PageSettings.Landscape.ToString());
                }

                PageSettings pageSettings = ev.PageSettings;
                PaperSize paperSize = pageSettings.PaperSize;

                // Compares the paper's aspect ratio with the page's to decide whether the width or
                // the height limits the fit.
                double fScaleBaseOne = (double)paperSize.Width / paperSize.Height;
                double fDimension = page_w / page_h;

                // Example: paper 827x1169 gives 0.7074 and a page of 826.4x1169.4 gives 0.7067.
                // The paper ratio is not smaller, so the height branch clamps the height to 1169
                // and sets the width to 1169*0.7067 ≈ 826.1.
                if (fScaleBaseOne < fDimension)
                {
                    // Durch Breite teilen
                    page_w = Math.Min(page_w, paperSize.Width);
                    page_h = page_w / fDimension;
                }
                else
                {
                    // Durch Höhe teilen
                    page_h = Math.Min(page_h, paperSize.Height);
                    page_w = page_h * fDimension;
                }


                RectangleF printableArea = pageSettings.PrintableArea;
                RectangleF realPrintableArea;
                // PrintableArea is reported for portrait, so for landscape settings X/Y and
                // Width/Height are swapped to match the rotated page.
                if (!pageSettings.Landscape)
                {
                    realPrintableArea = new RectangleF(printableArea.X,
                                                       printableArea.Y,
                                                       printableArea.Width,
                                                       printableArea.Height);
                }
                else
                {
                    realPrintableArea = new RectangleF(printableArea.Y,
                                                       printableArea.X,
                                                       printableArea.Height,
                                                       printableArea.Width);

                }

                if (SFDebug.debug)
                {
                    SFDebug.LogDebug(String.Format(logCtxt + "realPrintableArea: {0}",
                                            realPrintableArea));
                }


                RectangleF adjustedPrintableAreaRect = ev.MarginBounds;
                adjustedPrintableAreaRect.Intersect(realPrintableArea);


                // The device clip rectangle is the whole printable area, truncated to whole
                // hundredths of an inch before it is converted to printer dots.
                Rectangle truncatedPrintableArea = Rectangle.Truncate(realPrintableArea);

                dimension.adjustedRect = new tagRECT();
                dimension.adjustedRect.left = truncatedPrintableArea.Left;
                dimension.adjustedRect.right = truncatedPrintableArea.Right;
                dimension.adjustedRect.top = truncatedPrintableArea.Top;
                dimension.adjustedRect.bottom = truncatedPrintableArea.Bottom;

                PrinterResolutionKind printerResolutionKind = pageSettings.PrinterResolution.Kind;
                int printerResolutionX;
                int printerResolutionY;
                if (SFDebug.debug)
                {
                    SFDebug.LogDebug(logCtxt + "ev.PageSettings.PrinterResolution.Kind: " + printerResolutionKind.ToString());
                }
                // A custom resolution gives its DPI directly; for the other kinds the DPI is read
                // from a measurement Graphics of the printer, which is disposed at once.
                if (printerResolutionKind == PrinterResolutionKind.Custom)
                {
                    PrinterResolution printResolution = pageSettings.PrinterResolution;
                    printerResolutionX = printResolution.X;
                    printerResolutionY = printResolution.Y;
                }
                else
                {
                    Graphics graphics = pageSettings.PrinterSettings.CreateMeasurementGraphics();
                    printerResolutionX = (int)graphics.DpiX;
                    printerResolutionY = (int)graphics.DpiY;
                    graphics.Dispose();
                }
                // Some drivers report only a horizontal resolution, so the vertical one falls back
                // to it, and the Y coordinates below still scale.
                if (printerResolutionY == 0)
                {
                    if (SFDebug.debug)
                    {
                        SFDebug.LogDebug(logCtxt + "printerResolutionY ist 0 und wird auf " + printerResolutionX.ToString() + " gesetzt.");
                    }
                    printerResolutionY = printerResolutionX;
                }
                if (SFDebug.debug)
                {
                    SFDebug.LogDebug(logCtxt +
                                    String.Format("printerResolutionX: {0} printerResolutionY: {1}",
                                    printerResolutionX,
                                    printerResolutionY));
                }

                // Umrechnung von 1/100 Zoll in Druckerpunkte
                dimension.adjustedRect.left = dimension.adjustedRect.left * printerResolutionX / 100;
                // Example: a right edge of 800 hundredths at 600 dpi becomes 800*600/100 = 4800
                // dots.
                dimension.adjustedRect.right = dimension.adjustedRect.right * printerResolutionX / 100;
                dimension.adjustedRect.top = dimension.adjustedRect.top * printerResolutionY / 100;
                dimension.adjustedRect.bottom = dimension.adjustedRect.bottom * printerResolutionY / 100;

                if (SFDebug.debug)
                {
                    SFDebug.LogDebug(logCtxt +
                                    String.Format("left: {0} right: {1} top: {2} bottom: {3}",
                                    dimension.adjustedRect.left,
                                    dimension.adjustedRect.right,
                                    dimension.adjustedRect.top,
                                    dimension.adjustedRect.bottom));
                }

                // Ratio of the target rectangle's right and bottom edges, in dots, to the page
                // size from above, in hundredths of an inch. Example: 4800/826.1 ≈ 5.81.
                double faktor_Seite_breite = (dimension.adjustedRect.right) / page_w;
                double faktor_Seite_höhe = (dimension.adjustedRect.bottom) / page_h;

                //  Wenn faktor_Seite_breite > 1 ist bedeutet das dass es vergrößert wird, wir den bottom größer (also auf der shate)
                //  wenn faktor_Seite_breite < 1 ist bedeutet dass es verkleinert wird, wir der right kleiner machen
                dimension.pROpt = g_Inst.CreateStdOCCtx();
                // A new render context is created on every size change and kept in Dimension, so
                // same-size pages reuse it.
                dimension.pROpt.PrintContentFlags = 1;

                // When a factor exceeds 1, one edge is cut back using the smaller factor so the
                // target keeps the page's proportions. Example: factors 5.81 wide and 6.0 high set
                // bottom to page_h*5.81.
                if (faktor_Seite_breite > 1 || faktor_Seite_höhe > 1)
                {
                    if (faktor_Seite_breite < faktor_Seite_höhe) // Also vergrößern
                    {
                        if (SFDebug.debug)
                        {
                            SFDebug.LogDebug(logCtxt + "Ist etwas vergrößert worden");
                        }

                        dimension.adjustedRect.bottom = (int)(page_h * faktor_Seite_breite);
                    }
                    else
                    {
                        if (SFDebug.debug)
                        {
                            SFDebug.LogDebug(logCtxt + "Ist etwas verkleinert worden");
                        }

                        dimension.adjustedRect.right = (int)(page_w * faktor_Seite_höhe);
                    }
                }

                // The target rectangle for the page content copies the device rectangle after the
                // aspect correction.
                dimension.rcAR = new PXC_Rect();
                dimension.rcAR.left = dimension.adjustedRect.left;
                dimension.rcAR.right = dimension.adjustedRect.right;
                dimension.rcAR.top = dimension.adjustedRect.top;
                dimension.rcAR.bottom = dimension.adjustedRect.bottom;
            }

            PXC_Rect rc = currentPage.get_Box(PXC_BoxType.PBox_MediaBox);
            // Builds the transform that maps the page's MediaBox onto the target rectangle, so the
            // whole media box is scaled and moved to fit.
            PXC_Matrix mtx = g_AUX.MathHelper.Matrix_RectToRect(ref rc, ref dimension.rcAR);

            // The HDC must be released after drawing, before the Graphics object is used again or
            // the page ends.
            IntPtr hdc = ev.Graphics.GetHdc();
            currentPage.DrawToDevice((uint)(int)hdc, ref dimension.adjustedRect, ref mtx, flags, null, dimension.pROpt, null);
            ev.Graphics.ReleaseHdc(hdc);



            // The test runs before the increment: with ToPage 2, pages 0 and 1 ask for more and
            // page 2 ends the range.
            ev.HasMorePages = m_currentPageIndex < printProperties.ToPage;
            m_currentPageIndex++;
            // ggf. Seiten wiederholen bei Schachtwechsel zwischen den Kopiesendungen
            if (!ev.HasMorePages && schachtwechsel)
            {
                exemplar++;
                if (exemplar < printProperties.Exemplare)
                {
                    printProperties.Kopie = true;
                    m_currentPageIndex = (uint)printProperties.FromPage;
                    ev.HasMorePages = true;
                }
            }
            if (SFDebug.debug)
            {
                SFDebug.LogDebug(logCtxt + " PrintpageEnd");
            }
        }

        #endregion
    }

    /// <summary>
    /// Holds the print settings given from outside: raw tray numbers, copy-job mode, copies,
    /// duplex, colour and page range. InitSfPrint turns the raw numbers into PaperSource and Duplex
    /// values for the chosen printer, and PrintPDFFile reads and updates these values while
    /// printing.
    /// </summary>
    [ComVisible(true)]
    public class PrintProperties : ISfPrintProperties
    {
        // Drucken einer Seite
        // FromPage: Seite von-bis, 0-basierend
        // ToPage: int

        // Drucken aller Seiten
        public int FromPage = 0;
        /// <summary>
        /// Inclusive zero-based index of the last page; PrintPDF and the dialog overwrite it.
        /// </summary>
        public int ToPage;

        public int PapierFormat { get; set; }

        public string PrinterName { get; set; }

        // der Name, der im Drucker-Spooler angezeigt
        public string PrintDocName { get; set; }

        /// <summary>
        /// Raw tray numbers compared with PaperSource.RawKind; a value of 0 or less means that tray
        /// is not configured.
        /// </summary>
        public int SfSchacht { get; set; }

        public int SfSchacht2 { get; set; }

        public int SfSchachtSeite1 { get; set; }

        // Wenn true, dann auch die 1. Seite der Kopie auf SchachtSeite1
        // default false
        public bool SchachtSeite1BeiKopie { get; set; }

        // verwendeter Schacht aus Properties abgeleitet
        public PaperSource Schacht1 { get; set; }
        /// <summary>
        /// Resolved copy tray; InitSfPrint falls back to the printer's default source when it is
        /// not found.
        /// </summary>
        public PaperSource Schacht2 { get; set; }
        public PaperSource SchachtSeite1 { get; set; }

        // Drucken des PDFs als Kopie (bestimmte System-Umgebung)
        // In diesem Fall keine Änderung des Schachts. Bei Erfordernis eines
        // Schachtwechsels werden dann alle Seiten abgedruckt als nicht separate Kopien
        // steht hier nichts, so wird auch auf Schacht1 und Schacht2 gewechselt.
        public bool Kopie { get; set; }

        // 0: kein Kopierdruck
        // 1: Kopierdruck zusaetzlich zum normalen Druck (2 Durchlaeufe des Dokumentes)
        // 2: Kopierdruck, wobei Exemplare nur einmal gedruckt werden.
        public int Kopiedruck { get; set; }

        public int Ausrichtung { get; set; }

        // Anzahl der Exemplare, default 1
        public short Exemplare { get; set; }

        /// <summary>
        /// "J" enables the separate copy job in PrintPDF when more than one copy is requested.
        /// </summary>
        public string Kopiejob { get; set; }
        /// <summary>
        /// 1 means colour, other positive values monochrome, and 0 or less leaves the driver
        /// default.
        /// </summary>
        public int Farbe { get; set; }

        public bool Duplexdruck { get; set; }

        // aus SfDuplex abgeleitet
        public Duplex Duplex { get; set; }

        /// <summary>
        /// Raw duplex code that InitSfPrint maps: 0 off, 1 default, 2 horizontal, 3 simplex, 4
        /// vertical.
        /// </summary>
        public int SfDuplex { get; set; }

        /// <summary>
        /// "J" turns on collation of copies.
        /// </summary>
        public string Sortierung { get; set; }

        /// <summary>
        /// Wenn true, wird vor dem Druck der Druckdialog angezeigt.
        /// </summary>
        public bool Dialog { get; set; }

        #region ISfPrintProperties Members

        /// <summary>
        /// Resolves the trays and colour for the given page settings, then maps SfDuplex. Tray and
        /// printer errors are shown in a message box instead of being thrown. The duplex mapping is
        /// skipped only when no valid printer is found.
        /// </summary>
        public void InitSfPrint(PageSettings pageSettings)
        {
            // welchen Schacht setzen
            try
            {
                // Without a printer name nothing can be matched against trays, so the resolved
                // trays are cleared.
                if (string.IsNullOrEmpty(PrinterName))
                {
                    ResetSchachtsteuerung();
                }
                else
                {
                    string currentPrinter = pageSettings.PrinterSettings.PrinterName;
                    pageSettings.PrinterSettings.PrinterName = PrinterName;

                    // Bisher verwendeten Drucker wieder herstellen
                    if (!pageSettings.PrinterSettings.IsValid)
                    {
                        pageSettings.PrinterSettings.PrinterName = currentPrinter;

                        // Drucker nochmals ungueltig -> Abbruch
                        if (!pageSettings.PrinterSettings.IsValid)
                        {
                            MessageBox.Show("Abbruch! Es muss ein gültiger Drucker angegeben sein!");
                            return;
                        }
                    }

                    // Each configured raw number is matched against every source the printer
                    // offers; when there are duplicates, the last matching source wins, and an
                    // unmatched number leaves its tray as it was.
                    if (SchachtDefiniert())
                    {
                        // verfuegbare Errungenschaften des Druckers abrufen
                        foreach (PaperSource source in pageSettings.PrinterSettings.PaperSources)
                        {
                            // je nach PDF anderer Schacht möglich
                            if (source.RawKind == SfSchacht)
                            {
                                pageSettings.PaperSource = source;
                                Schacht1 = source;
                            }
                            if (source.RawKind == SfSchacht2)
                            {
                                Schacht2 = source;
                            }
                            if (source.RawKind == SfSchachtSeite1)
                            {
                                SchachtSeite1 = source;
                            }
                        }
                    }
                }

                // Trays not found fall back to the printer's default source, so
                // PrintQueryPageSettings and SchachtwechselErforderlich get a PaperSource for the
                // original and copy trays.
                if (SchachtDefiniert())
                {
                    // wenn nur 1 Schacht definiert ist, alles auf Schacht1 drucken
                    // wird aber danach zurückgesetzt.
                    // Auch wenn er nicht gefunden wird, dann Standardschacht verwenden.
                    PaperSource defaultSchacht = pageSettings.PrinterSettings.DefaultPageSettings.PaperSource;
                    if (Schacht1 == null)
                    {
                        Schacht1 = defaultSchacht;
                    }
                    if (Schacht2 == null)
                    {
                        Schacht2 = defaultSchacht;
                    }
                    pageSettings.PaperSource = Schacht1;
                }

                if (Farbe > 0 && pageSettings.PrinterSettings.SupportsColor)
                {
                    pageSettings.PrinterSettings.DefaultPageSettings.Color = (Farbe == 1);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show((ex.InnerException ?? ex).Message, "Information");
            }


            // Duplex defaults to requested; only code 0 turns it off. Unknown codes keep it on and
            // leave Duplex as it was.
            Duplexdruck = true;

            switch (SfDuplex)
            {

                case 0:
                    {
                        Duplexdruck = false;
                        break;
                    }
                case 1:
                    {
                        Duplex = Duplex.Default;
                        break;
                    }
                case 2:
                    {
                        Duplex = Duplex.Horizontal;
                        break;
                    }
                case 3:
                    {
                        Duplex = Duplex.Simplex;
                        break;
                    }
                case 4:
                    {
                        Duplex = Duplex.Vertical;
                        break;
                    }
                default: break;
            }
        }

        #endregion

        public bool SchachtDefiniert()
        {
            // True as soon as any of the three raw tray numbers is positive.
            return SfSchacht > 0 || SfSchacht2 > 0 || SfSchachtSeite1 > 0;
        }

        /// <summary>
        /// Clears all resolved trays. InitSfPrint can fill Schacht1/Schacht2 again from the
        /// defaults, while SchachtSeite1 stays null unless it is matched again.
        /// </summary>
        public void ResetSchachtsteuerung()
        {
            // zurücksetzen
            // wenn nur 1 Schacht definiert ist, alles auf Schacht1 drucken
            // weil SchachtSeite1 null ist.
            SchachtSeite1 = null;
            Schacht1 = null;
            Schacht2 = null;
        }
    }

    #endregion
}
