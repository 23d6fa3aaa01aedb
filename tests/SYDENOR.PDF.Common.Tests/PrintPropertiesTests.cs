using System.Drawing.Printing;
using Xunit;

namespace SYDENOR.PDF.Common.Tests
{
    public class PrintPropertiesTests
    {
        // as PrintPDF hands them in
        private static PageSettings PageSettingsOfStandIn()
        {
            var printDocument = new PrintDocument();
            printDocument.PrinterSettings.PrinterName = StandIn.PrinterName;
            return printDocument.DefaultPageSettings;
        }

        [Fact]
        public void InitSfPrintResolvesTrayCodes()
        {
            var properties = new PrintProperties { PrinterName = StandIn.PrinterName, SfSchacht = 7, SfSchacht2 = 5, SfSchachtSeite1 = 4 };
            PageSettings pageSettings = PageSettingsOfStandIn();
            properties.InitSfPrint(pageSettings);
            // The codes 7, 5 and 4 are found as RawKind among the printer's trays. The first tray
            // code is also applied to the PageSettings passed in.
            Assert.Equal(7, properties.Schacht1.RawKind);
            Assert.Equal(5, properties.Schacht2.RawKind);
            Assert.Equal(4, properties.SchachtSeite1.RawKind);
            Assert.Equal(7, pageSettings.PaperSource.RawKind);
        }

        [Fact]
        public void InitSfPrintFallsBackToDefaultTray()
        {
            // For codes 258 to 260 both copy trays fall back to the tray named "Tray", but the
            // first-page tray stays null.
            var properties = new PrintProperties { PrinterName = StandIn.PrinterName, SfSchacht = 258, SfSchacht2 = 259, SfSchachtSeite1 = 260 };
            properties.InitSfPrint(PageSettingsOfStandIn());
            Assert.Equal("Tray", properties.Schacht1.SourceName);
            Assert.Equal("Tray", properties.Schacht2.SourceName);
            Assert.Null(properties.SchachtSeite1);
        }

        [Theory]
        [InlineData(0, false, Duplex.Vertical)]
        [InlineData(1, true, Duplex.Default)]
        [InlineData(2, true, Duplex.Horizontal)]
        [InlineData(3, true, Duplex.Simplex)]
        [InlineData(4, true, Duplex.Vertical)]
        [InlineData(9, true, Duplex.Vertical)]
        public void InitSfPrintMapsSfDuplex(int sfDuplex, bool duplexdruck, Duplex duplex)
        {
            // Duplex is preset to Vertical so that a case which leaves it unchanged can be told
            // apart.
            var properties = new PrintProperties { PrinterName = StandIn.PrinterName, SfDuplex = sfDuplex, Duplex = Duplex.Vertical };
            properties.InitSfPrint(PageSettingsOfStandIn());
            Assert.Equal(duplexdruck, properties.Duplexdruck);
            Assert.Equal(duplex, properties.Duplex);
        }

        [Fact]
        public void SchachtDefiniertAndResetSchachtsteuerung()
        {
            var properties = new PrintProperties { PrinterName = StandIn.PrinterName };
            // With no Sf tray code SchachtDefiniert is false, and setting only the first-page code
            // is enough to make it true.
            Assert.False(properties.SchachtDefiniert());
            properties.SfSchachtSeite1 = 4;
            Assert.True(properties.SchachtDefiniert());
            properties.InitSfPrint(PageSettingsOfStandIn());
            properties.ResetSchachtsteuerung();
            Assert.Null(properties.Schacht1);
            Assert.Null(properties.Schacht2);
            Assert.Null(properties.SchachtSeite1);
            // only the raw codes count
            Assert.True(properties.SchachtDefiniert());
        }
    }
}
