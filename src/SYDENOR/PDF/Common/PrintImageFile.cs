using SYDENOR.Debug;
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace SYDENOR.PDF.Common
{
	/// <summary>
	/// Klasse zum Drucken von Bildern und PDFs (PDF-Erweiterung muss installiert werden: Acrobat Reader)
	/// </summary>
	[ComVisible( false )]
	public class PrintImageFile
	{
		/// <summary>
		/// <para>The system cannot find the file specified.</para>
		/// </summary>
		const int ERROR_FILE_NOT_FOUND = 2;

		/// <summary>
		/// <para>The data area passed to a system call is too small.</para>
		/// </summary>
		const int ERROR_INSUFFICIENT_BUFFER = 122;

		/// <summary>
		/// <para>See PRINTER_DEFAULTS</para>
		/// </summary>
		[StructLayout( LayoutKind.Sequential )]
		[ComVisible( false )]
		public struct PrinterDefaults
		{
			/// <summary>
			/// Every field is left zero by GetPrinterProperty, so OpenPrinter is called with the
			/// default datatype, devmode and access.
			/// </summary>
			public IntPtr pDatatype;
			public IntPtr pDevMode;
			public int DesiredAccess;
		}

		/// <summary>
		/// <para>See PRINTER_INFO_2</para>
		/// </summary>
		[StructLayout( LayoutKind.Sequential, CharSet = CharSet.Auto )]
		[ComVisible( false )]
		public struct PrinterInfo2
		{
			/// <summary>
			/// The field order must match PRINTER_INFO_2 exactly. Marshal.PtrToStructure maps the
			/// native buffer to these fields by position.
			/// </summary>
			[MarshalAs( UnmanagedType.LPTStr )]public string ServerName;
			[MarshalAs( UnmanagedType.LPTStr )]public string PrinterName;
			[MarshalAs( UnmanagedType.LPTStr )]public string ShareName;
			[MarshalAs( UnmanagedType.LPTStr )]public string PortName;
			[MarshalAs( UnmanagedType.LPTStr )]public string DriverName;
			[MarshalAs( UnmanagedType.LPTStr )]public string Comment;
			[MarshalAs( UnmanagedType.LPTStr )]public string Location;
			public IntPtr DevMode;
			[MarshalAs( UnmanagedType.LPTStr )]public string SepFile;
			[MarshalAs( UnmanagedType.LPTStr )]public string PrintProcessor;
			[MarshalAs( UnmanagedType.LPTStr )]public string Datatype;
			[MarshalAs( UnmanagedType.LPTStr )]public string Parameters;
			public IntPtr SecurityDescriptor;
			public uint Attributes;
			public uint Priority;
			public uint DefaultPriority;
			public uint StartTime;
			public uint UntilTime;
			public uint Status;
			public uint Jobs;
			public uint AveragePpm;
		}

		/// <summary>
		/// <para>see SHELLEXECUTEINFO</para>
		/// </summary>
		[ComVisible( false )]
		public enum ShowCommands : int
		{
			/// <summary>
			///  <para>Hides the window and activates another window.</para>
			/// </summary>
			SW_HIDE = 0,

			/// <summary>
			///  <para>Activates and displays a window. If the window is minimized or 
			///  maximized, the system restores it to its original size and position.
			///  An application should specify this flag when displaying the window 
			///  for the first time.</para>
			/// </summary>
			SW_SHOWNORMAL = 1,

			/// <summary>
			///  <para>Activates and displays a window. If the window is minimized or 
			///  maximized, the system restores it to its original size and position.
			///  An application should specify this flag when displaying the window 
			///  for the first time.</para>
			/// </summary>
			SW_NORMAL = 1,

			/// <summary>
			///  <para>Activates the window and displays it as a minimized window.</para>
			/// </summary>
			SW_SHOWMINIMIZED = 2,

			/// <summary>
			///  <para>Activates the window and displays it as a maximized window.</para>
			/// </summary>
			SW_SHOWMAXIMIZED = 3,

			/// <summary>
			///  <para>Maximizes the specified window.</para>
			/// </summary>
			SW_MAXIMIZE = 3,

			/// <summary>
			///  <para>Displays a window in its most recent size and position. This 
			///  value is similar to the SW_SHOWNORMAL value, except 
			///  the window is not actived.</para>
			/// </summary>
			SW_SHOWNOACTIVATE = 4,

			/// <summary>
			///  <para>Activates the window and displays it in its current size 
			///  and position.</para>
			/// </summary>
			SW_SHOW = 5,

			/// <summary>
			///  <para>Minimizes the specified window and activates the next top-level 
			///  window in the Z order.</para>
			/// </summary>
			SW_MINIMIZE = 6,

			/// <summary>
			///  <para>Displays the window as a minimized window. This value is 
			///  similar to the SW_SHOWMINIMIZED value, except the 
			///  window is not activated.</para>
			/// </summary>
			SW_SHOWMINNOACTIVE = 7,

			/// <summary>
			///  <para>Displays the window in its current size and position. This 
			///  value is similar to the SW_SHOW value, except the 
			///  window is not activated.</para>
			/// </summary>
			SW_SHOWNA = 8,

			/// <summary>
			///  <para>Activates and displays the window. If the window is minimized or 
			///  maximized, the system restores it to its original size and position. 
			///  An application should specify this flag when restoring a minimized window.</para>
			/// </summary>
			SW_RESTORE = 9,

			/// <summary>
			///  <para>Sets the show state based on the SW_* value specified in the 
			///  STARTUPINFO structure passed to the CreateProcess function by the 
			///  program that started the application.</para>
			/// </summary>
			SW_SHOWDEFAULT = 10,

			/// <summary>
			///  <para>Minimizes a window, even if the thread that owns the window is 
			///  not responding. This flag should only be used when minimizing windows 
			///  from a different thread.</para>
			/// </summary>
			SW_FORCEMINIMIZE = 11,

			SW_MAX = 11
		};

		/// <summary>
		/// <para>See PRINTER_INFO_2</para>
		/// </summary>
		[ComVisible( false )]
		public enum PrinterProperty
		{
			/// <summary>
			/// This only lists names and is not used in this library. Its values have no relation
			/// to the field offsets in PrinterInfo2.
			/// </summary>
			ServerName,
			PrinterName,
			ShareName,
			PortName,
			DriverName,
			Comment,
			Location,
			PrintProcessor,
			Datatype,
			Parameters,
			Attributes,
			Priority,
			DefaultPriority,
			StartTime,
			UntilTime,
			Status,
			Jobs,
			AveragePpm
		}

		#region Win32 PInvokes

		/// <summary>
		/// <para>Performs an operation on a specified file.</para>
		/// </summary>
		/// <param name="hwnd">[in] Parent window for any message boxes that the system might display while opening the file. If no message boxes are needed, the return value can be cast to an HWND to indicate the instance of the application started as a result of the call to ShellExecuteEx.</param>
		/// <param name="lpOperation">[in] Pointer to a null-terminated string, referred to in this case as a verb, that specifies the action to be performed. If lpOperation is NULL, the operation specified is "open."</param>
		/// <param name="lpFile">[in] Pointer to a null-terminated string that specifies the file or object on which to execute the specified verb. To specify a Shell namespace object, pass the fully qualified parse name.</param>
		/// <param name="lpParameters">[in] If lpFile specifies an application, this parameter contains the application parameters.</param>
		/// <param name="lpDirectory">[in] Pointer to a null-terminated string that specifies the default (working) directory for the action. If this member is NULL, the current directory is used as the default.</param>
		/// <param name="nShowCmd">[in] Flags that specify how an application is to be displayed when it is opened. If lpFile specifies a document file, the flag is simply passed to the associated application. It is up to the application to decide how to handle it.</param>
		/// <returns>Returns a value greater than 32 if successful, or an error value that is less than or equal to 32 otherwise.</returns>
		[DllImport( "shell32.dll", CharSet = CharSet.Auto, SetLastError = true )]
		[ComVisible( false )]
		public static extern int ShellExecute(
			IntPtr hwnd,
			string lpOperation,
			string lpFile,
			string lpParameters,
			string lpDirectory,
			ShowCommands nShowCmd
		);

		/// <summary>
		/// <para>Retrieves the name of the default printer for the current user on the local computer.</para>
		/// </summary>
		/// <param name="pszBuffer">Pointer to the buffer to receive the printer name. If the printer driver is not installed correctly, pszBuffer may be NULL. If this parameter is NULL, clients can determine the required buffer size by passing a pcchBuffer value of zero, in which case the function returns TRUE and pcchBuffer indicates the required size, in TCHARs.</param>
		/// <param name="pcchBuffer">On input, specifies the maximum size, in TCHARs, of the buffer specified by pszBuffer. On output, GetDefaultPrinter sets this variable to indicate the required buffer size. The count returned by pcchBuffer includes the terminating null character.</param>
		/// <returns>If successful, the function returns TRUE and copies the device name of the default printer to the buffer specified by pszBuffer. This name is a null-terminated string of up to 32 characters. If pszBuffer != NULL or pcchBuffer == NULL, GetLastError returns ERROR_INVALID_PARAMETER. Otherwise, if no default printer exists, GetLastError returns ERROR_FILE_NOT_FOUND. If the user has not chosen a default printer, GetLastError returns ERROR_INVALID_NAME. Otherwise, GetLastError returns ERROR_INSUFFICIENT_BUFFER, in which case pszBuffer contains as much of the device name as could be copied.</returns>
		[DllImport( "winspool.drv", CharSet = CharSet.Auto, SetLastError = true )]
		[ComVisible( false )]
		public static extern bool GetDefaultPrinter(
			StringBuilder pszBuffer,
			ref int pcchBuffer
		);

		/// <summary>
		/// <para>Retrieves a handle identifying the specified printer or print server.</para>
		/// </summary>
		/// <param name="pPrinterName">Pointer to a null-terminated string specifying the name of the printer or print server whose handle is being requested.  This string must be of the form 'Printer_Name,Job_Description' for a job object, or of the form 'Printserver_Name,Printer_Name' or 'Printer_Name' for a printer object.</param>
		/// <param name="phPrinter">Pointer to a HANDLE value. The function returns only when the structure has been initialized.</param>
		/// <param name="pDefault">Pointer to a PRINTER_DEFAULTS structure specifying the data type, device mode, and access that the client application is requesting for the printer or print server.</param>
		/// <returns>If the function succeeds, the return value is nonzero. If the function fails, the return value is zero. Use GetLastWin32Error to retrieve error codes.</returns>
		[DllImport( "winspool.drv", CharSet = CharSet.Auto, SetLastError = true )]
		private static extern bool OpenPrinter(
			[MarshalAs( UnmanagedType.LPTStr )] string pPrinterName,
			out IntPtr phPrinter,
			ref PrinterDefaults pDefault
		);

		/// <summary>
		/// <para>Retrieves information about a specified printer.</para>
		/// </summary>
		/// <param name="printerHandle">Printer handle</param>
		/// <param name="level">DWORD is 2</param>
		/// <param name="printerData">Printerdata</param>
		/// <param name="bufferSize">Buffersize</param>
		/// <param name="printerDataSize">PrinterDataSize</param>
		/// <returns>Invalid 0</returns>
		[DllImport( "winspool.drv", CharSet = CharSet.Auto, SetLastError = true )]
		public static extern bool GetPrinter(
			IntPtr printerHandle,
			int level,
			IntPtr printerData,
			int bufferSize,
			ref int printerDataSize );

		/// <summary>
		/// <para>The ClosePrinter function closes a printer object.</para>
		/// </summary>
		/// <param name="printerHandle">Printer Handle</param>
		/// <returns>If the function succeeds, the return value is nonzero. If the function fails, the return value is zero. Use GetLastWin32Error to retrieve error codes.</returns>
		[DllImport( "winspool.drv", CharSet = CharSet.Auto, SetLastError = true )]
		public static extern bool ClosePrinter(
			IntPtr printerHandle );

		#endregion Win32 PInvokes

		/// <summary>
		///  The function retrieves the current default printer name.
		/// </summary>
		/// <returns>Name of default printer</returns>
		[ComVisible( false )]
		public static string GetDefaultPrinter()
		{
			// The size is always queried with a null buffer first. The required length, including
			// the terminating null, comes back in pcchBuffer.
			var pcchBuffer = 0;

			// If the call succeeds without a buffer, there is no default printer.
			if ( GetDefaultPrinter( null, ref pcchBuffer ) )
				return null;

			// Otherwise, we should check to see if the error was due to insufficient
			// Buffer (which it should have been).
			var error = Marshal.GetLastWin32Error();
			// This is the expected path. pcchBuffer now holds the exact size needed, so the second
			// call fills the buffer completely.
			if ( error == ERROR_INSUFFICIENT_BUFFER )
			{
				var pszBuffer = new StringBuilder( pcchBuffer );
				if ( GetDefaultPrinter( pszBuffer, ref pcchBuffer ) )
					return pszBuffer.ToString();
				error = Marshal.GetLastWin32Error();
			}

			// Checking GetLastError again is redunant, but in case we got here through
			// a path different from what was expected...
			if ( error == ERROR_FILE_NOT_FOUND )
				return null;
			throw new Win32Exception( Marshal.GetLastWin32Error() );
		}

		/// <summary>
		/// <para>Retrieves a certain printer property.</para>
		/// <para>See PRINTER_INFO_2 for more information</para>
		/// </summary>
		/// <param name="printerUncName">Uncprintername</param>
		/// <returns>PrinterInfo2</returns>
		[ComVisible( false )]
		public static PrinterInfo2 GetPrinterProperty(string printerUncName)
		{
			// Zero means no handle is open yet. ClosePrinter in the finally block still runs on
			// this value when OpenPrinter fails.
			IntPtr hPrinter = IntPtr.Zero;

			PrinterInfo2 printerProperty;

			printerProperty = new PrinterInfo2();

			// Call OpenPrinter to get a handle to the printer

			PrinterDefaults pDefault;

			pDefault = new PrinterDefaults();

			try
			{
				if ( ! OpenPrinter( printerUncName, out hPrinter, ref pDefault ) )
					throw new Win32Exception( Marshal.GetLastWin32Error() );

				// GetPrinter will fail with insufficient buffer, get required size
				var needed = 0;

				// The level-2 data has a variable length, so this first call passes a zero-size
				// buffer. It is expected to fail and report the size needed in needed.
				GetPrinter( hPrinter, 2, IntPtr.Zero, 0, ref needed );

				// Get last error
				var error = Marshal.GetLastWin32Error();

				// If last error returns insufficient buffer, continue
				if ( error == ERROR_INSUFFICIENT_BUFFER )
				{
					// If needed is 0 despite the insufficient-buffer error, an empty PrinterInfo2
					// is returned with all strings null.
					if ( needed > 0 )
					{
						var ptr = Marshal.AllocHGlobal(needed);

						GetPrinter( hPrinter, 2, ptr, needed, ref needed );

						// PtrToStructure copies the LPTStr fields into managed strings. Because of
						// that, the native block can be freed right afterwards.
						printerProperty = (PrinterInfo2)Marshal.PtrToStructure( ptr, typeof( PrinterInfo2 ) );

						// If PtrToStructure throws, this line is skipped and the block is never
						// freed. Only the printer handle is released in finally.
						Marshal.FreeHGlobal( ptr );
					}
				}
				else
				{
					// Any other error, such as an unknown printer name, throws. Callers that need
					// a bool should go through GetPrinterInfo.
					throw new Win32Exception( error );
				}

				return printerProperty;
			}
			finally
			{
				ClosePrinter( hPrinter );
			}
		}

		[ComVisible( false )]
		public bool GetPrinterInfo( string printerName, ref string printerDriver, ref string printerPort )
		{
			bool returnValue = false;

			printerDriver = string.Empty;
			printerPort = string.Empty;

			// Every exception, including an unknown printer, is reduced to false. On failure both
			// out strings stay empty.
			try
			{
				var info = GetPrinterProperty( printerName );

				printerDriver = info.DriverName;
				printerPort = info.PortName;

				returnValue = true;
			}
			catch ( Exception )
			{
				returnValue = false;
			}

			return returnValue;
		}

		/// <summary>
		/// Überprüft ob die FileExtension druckbar ist mit rundll32.exe
		/// </summary>
		/// <param name="fileExtension"></param>
		/// <returns></returns>
		public bool IsPrintable( string fileExtension )
		{
			var returnValue = false;

			// The comparison ignores case, for example ".PNG" matches. Only these six exact
			// extensions count, so ".jpeg" or ".tif" return false. A null extension throws.
			switch ( fileExtension.ToLower() )
			{
				case ".jpg":
					returnValue = true;
					break;
				case ".gif":
					returnValue = true;
					break;
				case ".bmp":
					returnValue = true;
					break;
				case ".tiff":
					returnValue = true;
					break;
				case ".png":
					returnValue = true;
					break;
				case ".pdf":
					returnValue = true;
					break;
				default:
					returnValue = false;
					break;
			}

			return returnValue;
		}

		/// <summary>
		/// Druckt eine Datei auf einen bestimmten Drucker mit der entsprechenden Bildbearbeitungsdienstdatei rundll32.exe
		/// </summary>
		/// <param name="fileName">Dateiname</param>
		/// <param name="printerName">Druckername</param>
		/// <param name="timeoutseconds">Timeout</param>
		/// <returns>Bool</returns>
		public bool PrintImage( string fileName, string printerName, int timeoutseconds )
		{
			bool success = false;
			bool isPdfFile = false;
			string processArguments = string.Empty;
			string processCommand = string.Empty;

			string prefix = string.Format( "PrintImage({0}, {1}, {2}) - ", fileName, printerName, timeoutseconds );

			PrinterInfo2 printerProperty;

			// An invalid printer name makes GetPrinterProperty throw. PrintImage then returns false.
			try
			{
				printerProperty = GetPrinterProperty( printerName );
			}
			catch ( Win32Exception e )
			{
				SFDebug.LogDebug( prefix + "Drucker ungültig. Message: " + e.Message );

				return false;
			}

			var timeOut = TimeSpan.FromSeconds( timeoutseconds );

			// PDFs are printed with Adobe Reader instead of the image viewer

			isPdfFile = System.IO.Path.GetExtension( fileName ).ToLower() == ".pdf";

			if ( isPdfFile )
			{
				// The Acrobat executable path is read from the default value of
				// HKCR\Software\Adobe\Acrobat\Exe. If any key is missing, a NullReferenceException
				// is thrown outside the try block.
				string path;

				using ( RegistryKey exeKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey( @"Software\Adobe\Acrobat\Exe" ) )
				{
					path = exeKey.GetValue( "" ).ToString();
				}

				processCommand = path;

				// "/t" is Adobe Reader's print-to switch. It takes the file, printer name, driver
				// and port as four separately quoted arguments.
				processArguments = "/t \"" + fileName + "\" \"" + printerProperty.PrinterName + "\" \"" + printerProperty.DriverName + "\" \"" + printerProperty.PortName + "\"";

				SFDebug.LogDebug( prefix + "Adobe Reader Pfad: " + path );
				SFDebug.LogDebug( prefix + "Adobe Reader Argumente: " + processArguments );
			}
			else
			{
				processCommand = Environment.SystemDirectory + @"\rundll32.exe";

				// ImageView_PrintTo in shimgvw.dll takes "/pt" followed by the same four quoted
				// values: file, printer, driver and port.
				processArguments = Environment.SystemDirectory + @"\shimgvw.dll,ImageView_PrintTo /pt """
					+ fileName + "\" \"" + printerProperty.PrinterName + "\" \""
					+ printerProperty.DriverName + "\" \"" + printerProperty.PortName + "\"";
			}

			ProcessStartInfo startInfoPrint;

			startInfoPrint = new ProcessStartInfo( processCommand, processArguments );

			Process print = null;

			try
			{
				SFDebug.LogDebug( prefix + "Starte Prozess..." );

				print = Process.Start( startInfoPrint );

				if ( isPdfFile )
				{
					// Adobe Reader stays open after printing. So the PDF path waits for input idle
					// plus a fixed 3000 ms, then closes the window and kills the process.
					// timeoutseconds is not used on this path.
					print.WaitForInputIdle();

					Thread.Sleep(3000);

					SFDebug.LogDebug( prefix + "Prozess wird beendet." );

					print.CloseMainWindow();
					print.Kill();

					// The PDF path always reports success once the process was started and killed.
					// Whether the job actually spooled is not checked.
					success = true;
				}
				else
				{
					// Only the image viewer path uses timeoutseconds. A value of 0 does not wait,
					// so if the viewer is still running at that moment it is killed.
					print.WaitForExit( (int)timeOut.TotalMilliseconds );

					if ( ! print.HasExited )
					{
						SFDebug.LogDebug( prefix + "Prozess hat den Timeout erreicht und wird beendet." );

						// CloseMainWindow asks the viewer to close first. Kill follows straight
						// away without waiting for it.
						print.CloseMainWindow();
						print.Kill();

						success = false;
					}
					else
					{
						SFDebug.LogDebug( prefix + "Process erfolgreich ausgeführt." );

						success = true;
					}
				}
			}
			catch ( Exception e )
			{
				SFDebug.LogDebug( prefix + "Fehler während der Ausführung. nType: " + e.GetType()?.ToString() + " Message: " + e.Message );

				return false;
			}
			finally
			{
				print?.Dispose();
			}

			return success;
		}
	}

}
