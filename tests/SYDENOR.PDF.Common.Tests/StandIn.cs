using System;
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
    }
}
