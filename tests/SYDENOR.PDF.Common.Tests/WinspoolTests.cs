using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Xunit;

namespace SYDENOR.PDF.Common.Tests
{
    /// <summary>
    /// Die Aufrufe über winspool.drv (stubs/winspool), den Reader-Ersatz (stubs/acrobat) und den rundll32-Ersatz (stubs/rundll32).
    /// </summary>
    public class WinspoolTests
    {
        [Fact]
        public void GetPrinterInfoGivesDriverAndPort()
        {
            string driver = null, port = null;
            // A known printer fills both ref strings with driver and port. An unknown one returns
            // false and overwrites both with empty strings.
            Assert.True(new PrintImageFile().GetPrinterInfo(StandIn.PrinterName, ref driver, ref port));
            Assert.Equal("SYDENOR Stand-in Printer", driver);
            Assert.Equal("cups-pdf:/", port);
            Assert.False(new PrintImageFile().GetPrinterInfo("Unbekannt", ref driver, ref port));
            Assert.Equal("", driver);
            Assert.Equal("", port);
        }

        [Fact]
        public void SetDefaultPrinterIsReadBack()
        {
            // The current default is saved so finally can restore it. If it is null, nothing is
            // restored.
            string before = PrintImageFile.GetDefaultPrinter();
            var printFile = new PrintFile();
            try
            {
                Assert.True(printFile.SetDefaultPrinter(StandIn.PrinterName));
                Assert.Equal(StandIn.PrinterName, PrintImageFile.GetDefaultPrinter());
                // An unknown printer name returns false.
                Assert.False(printFile.SetDefaultPrinter("Unbekannt"));
            }
            finally
            {
                if (before != null)
                {
                    printFile.SetDefaultPrinter(before);
                }
            }
        }

        [Fact]
        public void PrintHandsPdfToTheReader()
        {
            string pdf = StandIn.WritePdf((595, 842), (595, 842));
            try
            {
                bool printed = false;
                // A two-page PDF must arrive as one job of two pages.
                var jobs = StandIn.PrintedJobs(() => printed = new PrintFile().Print(pdf, StandIn.PrinterName, 10));
                Assert.True(printed);
                Assert.Equal(new[] { 2 }, jobs);
                // A file that does not exist makes Print return false.
                Assert.False(new PrintFile().Print(pdf + ".fehlt", StandIn.PrinterName, 10));
            }
            finally
            {
                File.Delete(pdf);
            }
        }

        [Fact]
        public void PrintHandsImageToRundll32()
        {
            string png = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            // A 40 by 20 bitmap is saved as PNG and must print as one job of one page. The using
            // block disposes the bitmap before printing.
            using (var bitmap = new Bitmap(40, 20))
            {
                bitmap.Save(png, ImageFormat.Png);
            }
            try
            {
                bool printed = false;
                var jobs = StandIn.PrintedJobs(() => printed = new PrintFile().Print(png, StandIn.PrinterName, 10));
                Assert.True(printed);
                Assert.Equal(new[] { 1 }, jobs);
            }
            finally
            {
                File.Delete(png);
            }
        }
    }
}
