// Stand-in for the PDFXCoreAPI engine, which is a Windows COM renderer and can't be had here.
// It opens the real file with PdfPig for page count and MediaBox, computes Matrix_RectToRect for
// real and records what DrawToDevice is asked to draw. It renders nothing.
using System;
using System.Collections.Generic;
using UglyToad.PdfPig;

namespace PDFXCoreAPI.Stub
{
    /// <summary>
    /// One DrawToDevice call: the page, its rotation at that moment, the device rect and the matrix.
    /// </summary>
    public class DrawCall
    {
        public uint PageIndex;
        public int Rotation;
        public tagRECT DestRect;
        public PXC_Matrix Matrix;
    }

    /// <summary>
    /// Stand-in for PXC_Inst. Drawn lists every page drawn by documents opened here, in order.
    /// </summary>
    public class Engine : PXC_Inst
    {
        public readonly List<DrawCall> Drawn = new List<DrawCall>();

        public IPXC_Document OpenDocumentFromFile(string sFileName, object pAuthCallback, IProgressMon pProgress, uint nFlags, uint nFlags2)
        {
            // PdfPig throws for a file that is not a readable PDF, as the engine would.
            return new Document(PdfDocument.Open(sFileName), Drawn);
        }

        public IPXC_OCContext CreateStdOCCtx()
        {
            return new OCContext();
        }
    }

    /// <summary>
    /// Stand-in for IAUX_Inst and its IMathHelper.
    /// </summary>
    public class AuxEngine : IAUX_Inst, IMathHelper
    {
        public IMathHelper MathHelper => this;

        /// <summary>
        /// The affine matrix (x' = a x + c y + e, y' = b x + d y + f) that maps the corners of
        /// rcFrom onto the same corners of rcTo.
        /// </summary>
        public PXC_Matrix Matrix_RectToRect(ref PXC_Rect rcFrom, ref PXC_Rect rcTo)
        {
            PXC_Matrix m = new PXC_Matrix();
            m.a = (rcTo.right - rcTo.left) / (rcFrom.right - rcFrom.left);
            m.d = (rcTo.bottom - rcTo.top) / (rcFrom.bottom - rcFrom.top);
            m.e = rcTo.left - m.a * rcFrom.left;
            m.f = rcTo.top - m.d * rcFrom.top;
            return m;
        }

        public IMemBlock CreateMemBlock(uint nBytesCount = 0) => throw new NotSupportedException();

        public string FormatHRESULT(int nErrCode, uint nFlags = 0) => throw new NotSupportedException();

        public bool IsUserBreak(int nErrCode) => throw new NotSupportedException();
    }

    internal class Document : IPXC_Document, IPXC_Pages
    {
        private readonly PdfDocument pdf;
        private readonly List<DrawCall> drawn;

        public Document(PdfDocument pdf, List<DrawCall> drawn)
        {
            this.pdf = pdf;
            this.drawn = drawn;
        }

        public IPXC_Pages Pages => this;

        public uint Count => (uint)pdf.NumberOfPages;

        public IPXC_Page this[uint nIndex] => new Page(pdf.GetPage((int)nIndex + 1), nIndex, drawn);

        public void Close(uint nFlags)
        {
            pdf.Dispose();
        }

        public void InsertPagesFromDoc(IPXC_Document pSrcDoc, uint nInsertBefore, uint nStartPage, uint nNumPages, uint nInsertPagesFlags, IProgressMon pProgress = null) => throw new NotSupportedException();
    }

    internal class Page : IPXC_Page
    {
        private readonly PXC_Rect mediaBox;
        private readonly uint index;
        private readonly List<DrawCall> drawn;

        public Page(UglyToad.PdfPig.Content.Page page, uint index, List<DrawCall> drawn)
        {
            var box = page.MediaBox.Bounds;
            mediaBox = new PXC_Rect { left = box.Left, top = box.Top, right = box.Right, bottom = box.Bottom };
            Rotation = page.Rotation.Value;
            this.index = index;
            this.drawn = drawn;
        }

        public int Rotation { get; set; }

        public PXC_Rect get_Box(PXC_BoxType nType)
        {
            return mediaBox;
        }

        public void GetDimension(out double nWidth, out double nHeight)
        {
            nWidth = mediaBox.right - mediaBox.left;
            nHeight = mediaBox.top - mediaBox.bottom;
        }

        public void DrawToDevice(uint hDC, ref tagRECT pDestRect, ref PXC_Matrix pMatrix, uint nFlags = 0, IPXC_PageRenderParams pRParams = null, IPXC_OCContext pRContext = null, IProgressMon pProgressMon = null)
        {
            drawn.Add(new DrawCall { PageIndex = index, Rotation = Rotation, DestRect = pDestRect, Matrix = pMatrix });
        }
    }

    internal class OCContext : IPXC_OCContext
    {
        public uint PrintContentFlags { get; set; }
    }
}
