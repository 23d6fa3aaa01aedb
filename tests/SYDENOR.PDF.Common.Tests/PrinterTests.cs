using Xunit;

namespace SYDENOR.PDF.Common.Tests
{
    public class PrinterTests
    {
        private readonly Printer printer = new Printer();

        [Fact]
        public void GetPageSizeByRawKind()
        {
            int width = 0, height = 0;
            Assert.Equal(1, printer.GetPageSize(StandIn.PrinterName, 11, ref width, ref height));
            Assert.Equal((1481, 2101), (width, height));
        }

        [Fact]
        public void GetPageSizeDefaultFallbackAndInvalidPrinter()
        {
            // 0 is the printer's default size (A4), a kind it lacks (8, A3) falls back to A4
            int width = 0, height = 0;
            Assert.Equal(1, printer.GetPageSize(StandIn.PrinterName, 0, ref width, ref height));
            Assert.Equal((2101, 2969), (width, height));
            width = height = 0;
            Assert.Equal(1, printer.GetPageSize(StandIn.PrinterName, 8, ref width, ref height));
            Assert.Equal((2101, 2969), (width, height));
            // An empty printer name returns -1.
            Assert.Equal(-1, printer.GetPageSize("", 9, ref width, ref height));
        }

        [Fact]
        public void GetPageSizeByPaperName()
        {
            int width = 5, height = 6;
            Assert.Equal(1, printer.GetPageSize(StandIn.PrinterName, "A3", ref width, ref height));
            // A name the printer lacks still returns 1 but leaves width and height at 5 and 6. A
            // lacking raw kind instead falls back to A4.
            Assert.Equal((5, 6), (width, height));
            Assert.Equal(1, printer.GetPageSize(StandIn.PrinterName, "Letter", ref width, ref height));
            Assert.Equal((2159, 2794), (width, height));
        }
    }
}
