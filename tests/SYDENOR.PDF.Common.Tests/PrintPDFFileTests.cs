using System;
using System.IO;
using System.Linq;
using PDFXCoreAPI;
using PDFXCoreAPI.Stub;
using Xunit;

namespace SYDENOR.PDF.Common.Tests
{
    public class PrintPDFFileTests : IDisposable
    {
        // A4 hoch, A4 quer, A5 quer
        private readonly string pdf = StandIn.WritePdf((595, 842), (842, 595), (595, 420));
        private readonly Engine engine = new Engine();
        private readonly PrintPDFFile printPDFFile;

        /// <summary>
        /// The engine stays in a field so Drawn can be read after printing, while the ref
        /// parameters need local variables.
        /// </summary>
        public PrintPDFFileTests()
        {
            PXC_Inst inst = engine;
            IAUX_Inst aux = new AuxEngine();
            printPDFFile = new PrintPDFFile(ref inst, ref aux);
        }

        public void Dispose()
        {
            File.Delete(pdf);
        }

        private PrintProperties Properties(short exemplare)
        {
            return new PrintProperties { PrinterName = StandIn.PrinterName, PrintDocName = "PrintPDFFileTests", Exemplare = exemplare };
        }

        private uint[] DrawnPages()
        {
            return engine.Drawn.Select(call => call.PageIndex).ToArray();
        }

        [Fact]
        public void PrintPDFDrawsEachPageInOneJob()
        {
            int result = 0;
            // PrintedJobs runs the print inside the lambda, so it can take the folder listing
            // before and wait for the queue after. The closure carries result out.
            var jobs = StandIn.PrintedJobs(() => result = printPDFFile.PrintPDF(pdf, Properties(1)));
            Assert.Equal(1, result);
            Assert.Equal(new uint[] { 0, 1, 2 }, DrawnPages());
            // only the landscape A4 page is turned, A5 landscape is kept
            Assert.Equal(new[] { 0, 270, 0 }, engine.Drawn.Select(call => call.Rotation));
            // One copy gives one job of three pages.
            Assert.Equal(new[] { 3 }, jobs);
        }

        [Fact]
        public void TrayChangeBetweenCopiesRepeatsThePagesInOneJob()
        {
            PrintProperties properties = Properties(2);
            properties.SfSchacht = 7;
            properties.SfSchacht2 = 5;
            properties.Kopiejob = "N";
            int result = 0;
            var jobs = StandIn.PrintedJobs(() => result = printPDFFile.PrintPDF(pdf, properties));
            Assert.Equal(1, result);
            // Two copies with trays 7 and 5: pages 0 to 2 are drawn twice, and jobs shows both
            // runs in one job of six pages.
            Assert.Equal(new uint[] { 0, 1, 2, 0, 1, 2 }, DrawnPages());
            Assert.Equal(new[] { 6 }, jobs);
            Assert.True(properties.Kopie);
        }

        [Theory]
        [InlineData(0, 2)]
        [InlineData(2, 1)]
        public void KopiejobPrintsOriginalThenCopyRun(int kopiedruck, int runs)
        {
            PrintProperties properties = Properties(2);
            properties.Kopiejob = "J";
            properties.Kopiedruck = kopiedruck;
            var jobs = StandIn.PrintedJobs(() => Assert.Equal(1, printPDFFile.PrintPDF(pdf, properties)));
            Assert.Equal(runs, jobs.Count);
            // Repeat joins the page list once per run, so runs 2 expects 0,1,2,0,1,2.
            Assert.Equal(Enumerable.Repeat(new uint[] { 0, 1, 2 }, runs).SelectMany(p => p), DrawnPages());
            Assert.True(properties.Kopie);
        }

        [Fact]
        public void PrintPDFFailsWithoutFileEngineOrPdf()
        {
            Assert.Equal(-1, printPDFFile.PrintPDF(pdf + ".fehlt", Properties(1)));
            PXC_Inst inst = null;
            IAUX_Inst aux = null;
            // Three failures in turn: a missing file, null engine objects, then text that is not a
            // PDF. Drawn stays empty through all of them, and Dispose still deletes the
            // overwritten file.
            Assert.Equal(-1, new PrintPDFFile(ref inst, ref aux).PrintPDF(pdf, Properties(1)));
            File.WriteAllText(pdf, "kein PDF");
            Assert.Equal(-1, printPDFFile.PrintPDF(pdf, Properties(1)));
            Assert.Empty(engine.Drawn);
        }
    }
}
