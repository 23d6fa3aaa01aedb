using SYDENOR.Debug;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Printing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;


namespace SYDENOR.PDF.Common
{
	/// <summary>
	/// PrintFile.
	/// </summary>
	[ComVisible(false)]
	public class PrintFile
	{
		PrintImageFile printImageFile = new PrintImageFile();
		/// <summary>
		/// This file never has to exist. It only gives ProcessStartInfo and AssocQueryString a path
		/// with the wanted extension, so they can look up the registered verbs.
		/// </summary>
		string testFilename = @"a:\Datei";

		#region private enums for win32 functions


		enum AssocStr
		{
			Command = 1,
			Executable,
			FriendlyDocName,
			FriendlyAppName,
			NoOpen,
			ShellNewValue,
			DDECommand,
			DDEIfExec,
			DDEApplication,
			DDETopic,
			InfoTip,
			QuickTip,
			TileInfo,
			ContentType,
			DefaultIcon,
			ShellExtension,
			DropTarget,
			DelegateExecute,
			SupportedUriProtocols,
			Max
		}

		[Flags]
		enum AssocF : uint
		{
			None = 0,
			Init_NoRemapCLSID = 0x1,
			Init_ByExeName = 0x2,
			Open_ByExeName = 0x2,
			Init_DefaultToStar = 0x4,
			Init_DefaultToFolder = 0x8,
			NoUserSettings = 0x10,
			NoTruncate = 0x20,
			Verify = 0x40,
			RemapRunDll = 0x80,
			NoFixUps = 0x100,
			IgnoreBaseClass = 0x200,
			Init_IgnoreUnknown = 0x400,
			Init_FixedProgId = 0x800,
			IsProtocol = 0x1000,
			InitForFile = 0x2000,
		}

		#endregion private enums for win32 functions


		#region Win32-Aufrufe

		[DllImport( "Shlwapi.dll", CharSet = CharSet.Auto, SetLastError = true )]
		static extern uint AssocQueryString( AssocF flags, AssocStr str, string pszAssoc, string pszExtra,
			[Out] StringBuilder pszOut, ref uint pcchOut );

		[DllImport( "winspool.drv", EntryPoint = "SetDefaultPrinter", CharSet = CharSet.Auto, SetLastError = true )]
		static extern bool SetDefaultPrinterWin32API( string printerName );

		#endregion

		/// <summary>
		/// Ermittelt die Verben mit denen die Datei mit der entsprechenden Datei-Erweiterung
		/// geöffnet werden kann.
		/// </summary>
		/// <param name="fileExtension">Datei-Erweiterung (.pdf)</param>
		/// <returns>Array mit Verben</returns>
		private String[] GetVerbs(string fileExtension)
		{
			string prefix = "GetVerbs(" + fileExtension + ")";

			SFDebug.LogDebug( prefix);

			// Version 6.2.9200 is the version number reported for Windows 8. At this version or
			// later, the raw verb list is filtered through CheckExtension.
			Version apiWindows8 = new Version(6, 2, 9200, 0);

			// Testdatei für den Aufruf von System-Methoden zur Bestimmung gültiger Verben
			String target = testFilename + fileExtension;

			// Primäres(StartInfo) Objekt erzeugen. Als Parameter Aufruf des Dateinamens zur Ermittlung der Verben
			ProcessStartInfo startInfoVerb = new ProcessStartInfo(target);

			// Hier werden die Verben ausgelesen.
			String[] verben = startInfoVerb.Verbs;

			if ( SFDebug.debug)
			{
				foreach ( string v in verben)
				{
					SFDebug.LogDebug( prefix + "Verb: " + v);
				}
			}

			// Rückgabe der Verben; ab Windows 8 werden nur Verben zurückgegeben, für die ein Befehl registriert ist.
			// => Funktionsaufruf CheckExtension ist notwendig um die richtigen Verben zu ermitteln.
			if ( Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version >= apiWindows8)
			{
				// Only verbs that AssocQueryString resolves without a Win32Exception are kept.
				return verben.Where ( verb => CheckExtension( fileExtension, verb ) ).ToArray ();
			}
			else
			{
				return verben;
			}
		}

		/// <summary>
		/// Returns true if at least one of print or printto exists. Both ref flags are reset first,
		/// so stale values from the caller never survive.
		/// </summary>
		public bool IsPrintable( string fileName, ref bool hasPrint, ref bool hasPrintTo )
		{
			bool returnValue = false;

			hasPrint = false;
			hasPrintTo = false;

			String fileExtension = System.IO.Path.GetExtension( fileName );

			// A file name without an extension is never printable. The verb lookup needs an
			// extension to work with.
			if ( string.IsNullOrEmpty(fileExtension))
			{
				return false;
			}

			// Image and PDF extensions are always handled by PrintImageFile. They report printto
			// only and never query the shell verbs.
			if ( printImageFile.IsPrintable( fileExtension ) )
			{
				hasPrint = false;
				hasPrintTo = true;

				SFDebug.LogDebug( "IsPrintable (Image)(" + fileName + ", " + hasPrint.ToString() + ", " + hasPrintTo.ToString() + ")" );

				return true;
			}

			String[] verbs = GetVerbs(fileExtension);

			// Verb names are compared without regard to case, because registered verbs can be
			// spelled in any casing.
			hasPrint = verbs.Any ( s => s.Equals ( "print"  , StringComparison.OrdinalIgnoreCase ) );
			hasPrintTo = verbs.Any ( s => s.Equals ( "printto", StringComparison.OrdinalIgnoreCase ) );

			SFDebug.LogDebug( "IsPrintable(" + fileName + ", " + hasPrint.ToString() + ", " + hasPrintTo.ToString() + ")" );

			if (hasPrint | hasPrintTo)
			{
				returnValue = true;
			}

			return returnValue;
		}


		/// <summary>
		/// Druckt die Datei mit einem Drucker der Wahl.
		/// </summary>
		/// <param name="fileName">Dateiname</param>
		/// <param name="printerName">Druckername</param>
		/// <returns>True = Datei wurde ausgedruckt, False = Datei wurde nicht ausgedruckt</returns>
		/// <param name="timeoutseconds">Wartezeit in Sekunden bis der Druckauftrag beendet ist.</param>
		public bool Print(string fileName, string printerName, int timeoutseconds)
		{
			string prefix = String.Format("Print({0}, {1}, {2}) - ", fileName, printerName, timeoutseconds);
			bool hasPrint = false;
			bool hasPrintTo = false;
			bool executed = false;
			TimeSpan timeOut = TimeSpan.FromSeconds(timeoutseconds);
			String defaultPrinter = string.Empty;
			bool setDefaultPrinter = false;

			if (!System.IO.File.Exists(fileName))
			{
				SFDebug.LogDebug(prefix + "Datei ist nicht gefunden.");
				return false;
			}

			// Image and PDF files go to PrintImage before any verb check. Their result is returned
			// directly and the default printer is never touched.
			if (printImageFile.IsPrintable(System.IO.Path.GetExtension(fileName)))
			{
				SFDebug.LogDebug(prefix + "Druck wird an PrintImage übergeben.");

				return printImageFile.PrintImage(fileName, printerName, timeoutseconds);
			}
			else
			{
				if (!this.IsPrintable(fileName, ref hasPrint, ref hasPrintTo))
				{
					SFDebug.LogDebug(prefix + "Datei ist nicht druckbar.");

					return false;
				}
			}

			ProcessStartInfo startInfoPrint = new System.Diagnostics.ProcessStartInfo(fileName);

			// Printto is preferred because it takes the printer name as an argument. The
			// system-wide default printer is then left unchanged.
			if (hasPrintTo)
			{
				SFDebug.LogDebug(prefix + "PrintTo wird verwendet.");

				startInfoPrint.Verb = "Printto";
				// The printer name is quoted so that names containing spaces reach the handler as
				// a single argument.
				startInfoPrint.Arguments = "\"" + printerName + "\"";
			}
			else
			{
				SFDebug.LogDebug(prefix + "Print wird verwendet. Es wird auf den Standarddrucker gedruckt.");

				startInfoPrint.Verb = "Print";

				// Standarddrucker merken um nach Druckauftrag diesen zurückzusetzen
				defaultPrinter = GetDefaultPrinter();
				SFDebug.LogDebug(prefix + "Ermittelter Standarddrucker: " + defaultPrinter);

				// Gewünschten Drucker als Standarddrucker setzen
				SetDefaultPrinter(printerName);
				SFDebug.LogDebug(prefix + "Standarddrucker auf " + printerName + " umgesetzt.");

				setDefaultPrinter = true;

			}

			Process print = null;

			try
			{
				// Fenster von Acrobat Reader kommt beim "Printto" für ein paar Sekunden zum Vorschein
				startInfoPrint.CreateNoWindow = true;
				startInfoPrint.WindowStyle = ProcessWindowStyle.Hidden;

				SFDebug.LogDebug(prefix + "Starte Prozess...");

				// If Process.Start returns null, the WaitForExit call that follows throws. The
				// catch block then restores the default printer and returns false.
				print = Process.Start(startInfoPrint);
				
				print.WaitForExit((int)timeOut.TotalMilliseconds);

				// When the timeout expires, the process is killed and the call counts as not
				// printed, even if part of the job had already spooled.
				if (!print.HasExited)
				{

					SFDebug.LogDebug(prefix + "Prozess hat den Timeout erreicht und wird beendet.");

					print.Kill();

					executed = false;
				}
				else
				{

					SFDebug.LogDebug(prefix + "Process erfolgreich ausgeführt.");

					executed = true;
				}
			}
			catch (Exception e)
			{
				SFDebug.LogDebug(prefix + "Fehler während der Ausführung. nType: " + e.GetType()?.ToString() + " Message: " + e.Message);

				// The default printer is restored on the failure path too. Otherwise the switched
				// default would persist after this method returns.
				if (setDefaultPrinter)
				{
					SetDefaultPrinter(defaultPrinter);
				}

				return false;
			}
			finally
			{
				print?.Dispose();
			}

			if (setDefaultPrinter)
			{
				SetDefaultPrinter(defaultPrinter);

				SFDebug.LogDebug(prefix + "Standarddrucker auf " + defaultPrinter + " umgesetzt.");
			}

			return executed;
		}

        /// <summary>
        /// Überprüfte ob die jeweiligen Verben mit der gegebenen FileExtension funktionieren
        /// </summary>
        /// <param name="extension">FileExtension</param>
        /// <param name="verb">Verb</param>
        /// <returns></returns>
        private bool CheckExtension( string extension, string verb )
		{
			try
			{
				// Any outcome other than a Win32Exception counts as a valid verb.
				this.AssocQueryString( AssocStr.Command, testFilename + extension, verb );
				return true;
			}
			catch ( Win32Exception )
			{
				return false;
			}
		}

		private string AssocQueryString( AssocStr association, string extension, string verb )
		{
			uint length = 0;
			// This first call has no buffer and only asks for the required length. A result of 1
			// (S_FALSE) means the length was written into length.
			uint ret = PrintFile.AssocQueryString(
				AssocF.None,
				association,
				extension,
				verb,
				null,
				ref length );
			// Any other first-call result is raised as a Win32Exception, like the second call's.
			if ( ret != 1 )
			{
				throw new Win32Exception( (int)ret );
			}

			StringBuilder sb = new StringBuilder( (int)length );
			ret = PrintFile.AssocQueryString(
				AssocF.None,
				association,
				extension,
				verb,
				sb,
				ref length );
			// 0 is S_OK. Every other HRESULT is raised as a Win32Exception, which CheckExtension
			// treats as an unusable verb.
			if ( ret != 0 )
			{
				throw new Win32Exception( (int)ret );
			}

			return sb.ToString();
		}

        /// <summary>
        /// Ermittelt den Standarddrucker
        /// </summary>
        /// <returns>Standarddrucker</returns>
        public string GetDefaultPrinter()
		{
			// A new PrinterSettings starts on the default printer, so its PrinterName is the
			// current default.
			PrinterSettings settings = new PrinterSettings();
			return settings.PrinterName;
		}

        /// <summary>
        /// Setzt den Standarddrucker.
        /// </summary>
        /// <param name="printerName">Name des Druckers</param>
        /// <returns>True = Standarddrucker gesetzt, False = Standarddrucker nicht gesetzt</returns>
        public bool SetDefaultPrinter(string printerName)
		{
			// The result is a Win32 BOOL. Print ignores it, so a failed switch goes unnoticed
			// there.
			return SetDefaultPrinterWin32API(printerName);
		}

    }
}
