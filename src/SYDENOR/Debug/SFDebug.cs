using System.Diagnostics;

namespace SYDENOR.Debug
{
	/// <summary>
	/// Debug-Ausgaben der SYDENOR-Bibliotheken. Geschrieben wird über System.Diagnostics.Trace,
	/// und nur, solange debug eingeschaltet ist.
	/// </summary>
	public static class SFDebug
	{
		/// <summary>
		/// Schaltet die Debug-Ausgaben ein oder aus. Standard: aus.
		/// </summary>
		public static bool debug;

		/// <summary>
		/// Schreibt eine Zeile, wenn debug eingeschaltet ist. Manche Aufrufer prüfen debug
		/// vorher nicht, daher wird es hier geprüft.
		/// </summary>
		public static void LogDebug(string message)
		{
			if (debug)
			{
				Trace.WriteLine(message);
			}
		}
	}
}
