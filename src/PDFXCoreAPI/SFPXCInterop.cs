/*
 * Declares managed views of a native PDF library's COM interfaces, along with the plain .NET
 * interfaces, structs and enums that their signatures refer to. Callers start from the instance
 * objects (PXC_Inst, IAUX_Inst, IAFS_Inst, IPXS_Inst) to open documents and to create memory
 * blocks, file names and PDF variants. From the interfaces those calls return, they reach pages,
 * form fields and name trees. No ComImport member sets PreserveSig, so the runtime turns a failing
 * HRESULT into an exception and maps each declared return value to the native trailing result
 * parameter. All state lives in the COM objects behind these interfaces, not here.
 */
using System;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace PDFXCoreAPI
{
    /// <summary>
    /// Dual interface: late-bound IDispatch calls use the DispId values, while early-bound calls go
    /// through the vtable. TypeIdentifier lets the runtime treat this type as equivalent to an
    /// interface with the same GUID declared in another assembly.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsDual), Guid("D3C95643-2E91-49BA-85CE-05BE572493A8"), TypeIdentifier]
    public interface IPXC_AcroForm
    {
        [DispId(0x60020001)]
        uint FieldsCount { [DispId(0x60020001), MethodImpl(MethodImplOptions.InternalCall)] get; }


        /// <summary>
        /// IndexerName makes this indexer appear to other languages and to reflection as a property
        /// named Field, while C# callers still write form[i] with a uint index.
        /// </summary>
        [IndexerName("Field"), DispId(0x60020002)]
        IPXC_FormField this[[In] uint nIndex]
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020002)][return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        /// <summary>
        /// sFormat is passed as a null-terminated UTF-16 pointer that is valid only during the
        /// call, and bInclude marshals by default as a COM VARIANT_BOOL rather than a one-byte
        /// value.
        /// </summary>
        [DispId(0x6002000A)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Export([MarshalAs(UnmanagedType.Interface), In] IAFS_Name pDest, [MarshalAs(UnmanagedType.LPWStr), In] string sFormat, [MarshalAs(UnmanagedType.Interface), In] IPXS_PDFVariant pFieldsList, [In] bool bInclude, [In] uint nFlags);
    }



    /// <summary>
    /// IUnknown-only interface: calls bind purely by vtable position, so the DispId attributes here
    /// play no part in dispatch.
    /// </summary>
    [ComImport, Guid("AAF22A36-F70F-46B6-8D74-B3826CC4F48D"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), TypeIdentifier]
    public interface IPXC_DocumentProps
    {
        [DispId(0x60010008)]
        PXC_PDFStandard PDFStandard { [MethodImpl(MethodImplOptions.InternalCall)] get; }
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsDual), Guid("53AF9D51-7229-4872-B43F-BFCDE02FC6F4"), TypeIdentifier]
    public interface IPXC_FormField
    {
        /// <summary>
        /// For a BStr return, the runtime copies the native string into a .NET string and then
        /// frees the BSTR, so callers never release it themselves.
        /// </summary>
        [DispId(0x60020003)]
        string FullName { [DispId(0x60020003), MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.BStr)] get; }
        /// <summary>
        /// The getter and setter both move the value as a COM interface pointer, with no conversion
        /// to a .NET type.
        /// </summary>
        [DispId(0x60020009)]
        IPXS_PDFVariant Value { [DispId(0x60020009), MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.Interface)] get; [DispId(0x60020009), MethodImpl(MethodImplOptions.InternalCall)][param: MarshalAs(UnmanagedType.Interface), In] set; }
        [DispId(0x6002001A)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetValueText();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6002001B)]
        void SetValueText([MarshalAs(UnmanagedType.BStr), In] string pValue);
    }

    /* Summary: План сопоставления строк в виде иерархии имен
    */
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("531FD613-CCB6-4B02-887B-8800DAF7E7E4"), TypeIdentifier]
    public interface IPXC_NameTree
    {
        [DispId(0x60010000)]
        uint Count { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        /// <summary>
        /// Returns the entry's name and value through out parameters. The BSTR name becomes a .NET
        /// string, and the value arrives as a wrapped interface.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Item([In] uint nIndex, [MarshalAs(UnmanagedType.BStr)] out string sName, [MarshalAs(UnmanagedType.Interface)] out IPXS_PDFVariant pValue);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Add([MarshalAs(UnmanagedType.BStr), In] string sName, [MarshalAs(UnmanagedType.Interface), In] IPXS_PDFVariant pValue);
    }
    /* Summary: Параметры для рендеринга контента OC
    */
    [ComImport, Guid("83818B9C-1826-4654-8EBC-710D89C9A368"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPXC_OCContext
    {
        /// <summary>
        /// The flags go in and out as a raw uint, and no enum here names its bits.
        /// </summary>
        [DispId(0x6001001D)]
        uint PrintContentFlags { [MethodImpl(MethodImplOptions.InternalCall)] get; [MethodImpl(MethodImplOptions.InternalCall)][param: In] set; }
    }

    [ComImport, Guid("9FACB350-6307-4360-9D50-53C1E42F3C5F"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPXC_Page
    {
        /// <summary>
        /// Declared as a plain method flagged SpecialName instead of an indexed property, so
        /// callers pass the box type and receive the rectangle by value.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName]
        PXC_Rect get_Box([In] PXC_BoxType nType);
        [DispId(0x60010004)]
        int Rotation { [MethodImpl(MethodImplOptions.InternalCall)] get; [MethodImpl(MethodImplOptions.InternalCall)][param: In] set; }
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetDimension(out double nWidth, out double nHeight);
        /// <summary>
        /// pDestRect and pMatrix go by reference to the native structures, so each must be held in
        /// a variable. If the trailing arguments are omitted, the caller's compiler fills in 0 and
        /// null.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void DrawToDevice([In] uint hDC, [In] ref tagRECT pDestRect, [In] ref PXC_Matrix pMatrix, [In] uint nFlags = 0, [MarshalAs(UnmanagedType.Interface), In] IPXC_PageRenderParams pRParams = null, [MarshalAs(UnmanagedType.Interface), In] IPXC_OCContext pRContext = null, [MarshalAs(UnmanagedType.Interface), In] IProgressMon pProgressMon = null);
    } // IPXC_Page

    /* Summary: Коллекция объектов страниц IPXC_Page
    */
    [ComImport, Guid("05403A24-06D0-4F8C-8435-30A86036B7F0"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPXC_Pages
    {
        [DispId(1)]
        uint Count { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(0)]
        IPXC_Page this[[In] uint nIndex]
        {
            [MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        void InsertPagesFromDoc([MarshalAs(UnmanagedType.Interface), In] IPXC_Document pSrcDoc, [In] uint nInsertBefore, [In] uint nStartPage, [In] uint nNumPages, [In] uint nInsertPagesFlags, [MarshalAs(UnmanagedType.Interface), In] IProgressMon pProgress = null);

    } // IPXC_Pages
    /* Summary: Объект метаданных XMP
    */
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("CA88407D-59DF-446D-B222-6254C99834FA"), TypeIdentifier]
    public interface IPXC_XMPMetadata
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetXMP([MarshalAs(UnmanagedType.Interface), In] IMemBlock pXMP);
    } 
    /* Summary: Обертка для документа
    */
    [ComImport, Guid("3359F9E6-CB63-4BDC-874A-4EE7ABFD7369"), TypeIdentifier, InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPXS_Document
    {
        [DispId(0x60010000)]
        IPXS_PDFVariant Root { [return: MarshalAs(UnmanagedType.Interface)][MethodImpl(MethodImplOptions.InternalCall)] get; }

        /// <summary>
        /// If bWait is omitted, the call site passes true.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void LockDocumentExclusive([In] bool bWait = true);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void UnlockDocumentExclusive();
    }


    [ComImport, Guid("9B44A054-D66C-4AC6-90DB-2E23FBB67EF5"), TypeIdentifier, InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IPXS_Inst
    {
        [DispId(0x60020004), MethodImpl(MethodImplOptions.InternalCall)]
        uint StrToAtom([MarshalAs(UnmanagedType.LPWStr), In] string sString);
        /// <summary>
        /// If called with no arguments, the call site passes zero items, no owning document and a
        /// non-indirect flag.
        /// </summary>
        [DispId(0x60020016), MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.Interface)]
        IPXS_PDFVariant NewVar_Array([In] uint nItems = 0, [MarshalAs(UnmanagedType.Interface), In] IPXS_Document pDoc = null, [In] bool bIndirect = false);
    }


    /* Summary: Главный объект для доступа к функциям библиотеки
    */
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsDual), Guid("C1973CF2-A5D8-448D-BC0D-9FA4E43F329A"), TypeIdentifier]
    public interface IAFS_Inst
    {
        [DispId(0x60020000)]
        IAFS_FileSys DefaultFileSys { [DispId(0x60020000), MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.Interface)] get; }
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsDual), Guid("A37710E1-C726-44AC-B748-97C45FFAC4A7"), TypeIdentifier]
    public interface IAFS_FileSys
    {
        /// <summary>
        /// sString goes as a UTF-16 pointer. If omitted, nFlags defaults to 0 and pParent to null.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x6002000C)][return: MarshalAs(UnmanagedType.Interface)]
        IAFS_Name StringToName([MarshalAs(UnmanagedType.LPWStr), In] string sString, [In] int nFlags = 0, [MarshalAs(UnmanagedType.Interface), In] IAFS_Name pParent = null);

    } // IAFS_FileSys


    [ComImport, Guid("8BBF60F1-4F14-4B8A-AE83-B653777A1CFB"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAUX_Inst
    {
        [DispId(0x60020005), MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.Interface)]
        IMemBlock CreateMemBlock([In] uint nBytesCount = 0);

        /// <summary>
        /// MarshalAs Error marks the int as an HRESULT and passes its value unchanged, for example
        /// the HResult of a caught COMException.
        /// </summary>
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(0x60020015), MethodImpl(MethodImplOptions.InternalCall)]
        string FormatHRESULT([MarshalAs(UnmanagedType.Error), In] int nErrCode, [In] uint nFlags = 0);

        [DispId(0x60020016), MethodImpl(MethodImplOptions.InternalCall)]
        bool IsUserBreak([MarshalAs(UnmanagedType.Error), In] int nErrCode);

        [DispId(0x60020025)]
        IMathHelper MathHelper { [DispId(0x60020025), MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.Interface)] get; }

    } // IAUX_Inst
    /* Summary: Интерфейс объекта для хранения данных
    */
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("B26CD95F-588E-4DEF-8B29-1FDFB555AF19")]
    public interface IMemBlock
    {
        /// <summary>
        /// pData is a raw address, so a managed buffer must stay pinned (with fixed or a GCHandle)
        /// for the whole call, and nDataSize is its length in bytes.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetData([In] nint pData, [In] uint nDataSize);
    } 
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("25EECADF-031B-4C5E-AF0A-F28A54FE7710")]
    public interface IMathHelper
    {

        /// <summary>
        /// Both rectangles are passed by reference, so callers hold them in variables, and the
        /// resulting matrix comes back by value.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        PXC_Matrix Matrix_RectToRect([In] ref PXC_Rect rcFrom, [In] ref PXC_Rect rcTo);

    } // IMathHelper

    /* Die folgenden Typen sind ohne Typbibliothek nachgetragen: ohne GUID, als einfache
       Interfaces, Strukturen und Enums, nur mit den Membern, die SYDENOR.PDF.Common aufruft.
    */
    public interface PXC_Inst
    {
        /// <summary>
        /// Ordinary .NET interface without ComImport or a GUID, so its calls are normal managed
        /// interface calls and no COM marshaling attributes apply to them.
        /// </summary>
        IPXC_Document OpenDocumentFromFile(string sFileName, object pAuthCallback, IProgressMon pProgress, uint nFlags, uint nFlags2);
        IPXC_OCContext CreateStdOCCtx();
    }

    public interface IPXC_Document
    {
        IPXC_Pages Pages { get; }
        void Close(uint nFlags);
    }

    public interface IPXS_PDFVariant
    {
    }

    public interface IAFS_Name
    {
    }

    public interface IProgressMon
    {
    }

    public interface IPXC_PageRenderParams
    {
    }

    /// <summary>
    /// Default sequential layout places four doubles in declaration order, 32 bytes in total.
    /// </summary>
    public struct PXC_Rect
    {
        public double left;
        public double top;
        public double right;
        public double bottom;
    }

    /// <summary>
    /// PDF affine matrix in the order [a b c d e f], mapping x' = a·x + c·y + e and y' = b·x + d·y
    /// + f. For example, (2,0,0,2,10,0) maps the point (5,5) to (20,10).
    /// </summary>
    public struct PXC_Matrix
    {
        public double a;
        public double b;
        public double c;
        public double d;
        public double e;
        public double f;
    }

    /// <summary>
    /// Matches the Win32 RECT layout of four 32-bit integers in the same order, so it can be passed
    /// by reference to native code unchanged.
    /// </summary>
    public struct tagRECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    public enum PXC_BoxType
    {
        /// <summary>
        /// As the only member, this has the value 0.
        /// </summary>
        PBox_MediaBox
    }

    /// <summary>
    /// This enum has no members, so PDFStandard values arrive as bare numbers that callers compare
    /// or cast as integers.
    /// </summary>
    public enum PXC_PDFStandard
    {
    }
}
