using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Writer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SYDENOR.PDF.Common.Tests
{
    /// <summary>
    /// Der Ersatzdrucker aus stubs/printer: eine cups-pdf-Queue, die jeden Auftrag als PDF nach ~/PDF schreibt.
    /// </summary>
    internal static class StandIn
    {
        public static readonly string PrinterName = Environment.GetEnvironmentVariable("SF_PRINTER") ?? "SFPrinter";

        private static readonly string OutDir = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "PDF");

        /// <summary>
        /// Writes a PDF with one page per (width, height) in points to a new temporary file.
        /// </summary>
        public static string WritePdf(params (double width, double height)[] pages)
        {
            string pdf = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pdf");
            var builder = new PdfDocumentBuilder();
            foreach (var page in pages)
            {
                builder.AddPage(page.width, page.height);
            }
            File.WriteAllBytes(pdf, builder.Build());
            return pdf;
        }

        /// <summary>
        /// Runs print, waits until the queue is empty and returns the page count of each job
        /// that the printer wrote meanwhile, in job order.
        /// </summary>
        public static List<int> PrintedJobs(Action print)
        {
            string[] before = Directory.Exists(OutDir) ? Directory.GetFiles(OutDir) : new string[0];
            // Mono keeps a printer's settings after the first load, and later PrinterSettings get a
            // default page with resolution Medium instead of the PPD's 300dpi. Like a new process, start without it.
            ((Hashtable)typeof(PrinterSettings).Assembly.GetType("System.Drawing.Printing.PrintingServicesUnix")
                .GetField("installed_printers", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            print();
            for (int i = 0; i < 600 && Pending(); i++)
            {
                Thread.Sleep(100);
            }
            return Directory.GetFiles(OutDir).Except(before)
                .OrderBy(f => int.Parse(Regex.Match(Path.GetFileName(f), @"^job_(\d+)").Groups[1].Value))
                .Select(f => { using (PdfDocument d = PdfDocument.Open(f)) return d.NumberOfPages; })
                .ToList();
        }

        private static bool Pending()
        {
            var lpstat = Process.Start(new ProcessStartInfo("lpstat", "-o " + PrinterName) { RedirectStandardOutput = true, UseShellExecute = false });
            string jobs = lpstat.StandardOutput.ReadToEnd();
            lpstat.WaitForExit();
            return jobs.Trim().Length > 0;
        }
    }
}
