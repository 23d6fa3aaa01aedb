using System;
using PDFXCoreAPI;
using PDFXCoreAPI.Stub;
using SYDENOR.PDF.Common;

// Beispiel eines Aufrufers: druckt ein PDF mit PrintPDFFile.
// Aufruf: Example.exe <PDF-Datei> <Drucker> [Exemplare]
class Program
{
    static int Main(string[] args)
    {
        if (args.Length < 2)
        {
            Console.WriteLine("Aufruf: Example.exe <PDF-Datei> <Drucker> [Exemplare]");
            return 2;
        }
        // Hier der Ersatz für die PDF-Engine; ein echter Aufrufer übergibt seine Engine.
        Engine engine = new Engine();
        PXC_Inst inst = engine;
        IAUX_Inst aux = new AuxEngine();
        PrintPDFFile printPDFFile = new PrintPDFFile(ref inst, ref aux);

        PrintProperties printProperties = new PrintProperties();
        printProperties.PrinterName = args[1];
        printProperties.PrintDocName = System.IO.Path.GetFileNameWithoutExtension(args[0]);
        printProperties.Exemplare = args.Length > 2 ? short.Parse(args[2]) : (short)1;

        int result = printPDFFile.PrintPDF(args[0], printProperties);
        Console.WriteLine("PrintPDF: " + result);
        foreach (DrawCall call in engine.Drawn)
        {
            Console.WriteLine(string.Format("Seite {0} gezeichnet, Rotation {1}", call.PageIndex, call.Rotation));
        }
        return result == 1 ? 0 : 1;
    }
}
