/*
 * Ersatz für winspool.drv unter Mono mit CUPS: eine kleine Bibliothek über libcups, gebaut als
 * libwinspool.drv.so neben SYDENOR.PDF.Common.dll, die DllImport("winspool.drv") dort lädt.
 * Nur die fünf importierten Funktionen, mit den Win32-Regeln, auf die ihre Aufrufer bauen.
 * Strings kommen als UTF-8; errno ist das, was Marshal.GetLastWin32Error() liest.
 */
#include <cups/cups.h>
#include <errno.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define ERROR_FILE_NOT_FOUND 2
#define ERROR_INVALID_HANDLE 6
#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_INVALID_LEVEL 124
#define ERROR_INVALID_PRINTER_NAME 1801

/* Aufbau wie PrintImageFile.PrinterInfo2 (PRINTER_INFO_2) */
typedef struct {
	char *pServerName, *pPrinterName, *pShareName, *pPortName, *pDriverName, *pComment, *pLocation;
	void *pDevMode;
	char *pSepFile, *pPrintProcessor, *pDatatype, *pParameters;
	void *pSecurityDescriptor;
	uint32_t Attributes, Priority, DefaultPriority, StartTime, UntilTime, Status, cJobs, AveragePPM;
} PRINTER_INFO_2;

int GetDefaultPrinter(char *pszBuffer, int *pcchBuffer)
{
	cups_dest_t *dest = cupsGetNamedDest(CUPS_HTTP_DEFAULT, NULL, NULL);
	int needed, ok = 0, error = ERROR_FILE_NOT_FOUND;

	if (dest != NULL) {
		needed = (int)strlen(dest->name) + 1;
		if (pszBuffer == NULL || *pcchBuffer < needed) {
			error = ERROR_INSUFFICIENT_BUFFER;
		} else {
			memcpy(pszBuffer, dest->name, needed);
			ok = 1;
			error = 0;
		}
		*pcchBuffer = needed;
		cupsFreeDests(1, dest);
	}
	errno = error;
	return ok;
}

/* wie "lpoptions -d name" */
int SetDefaultPrinter(const char *pszPrinter)
{
	cups_dest_t *dests, *dest;
	int i, ok, num = cupsGetDests(&dests);

	dest = pszPrinter != NULL ? cupsGetDest(pszPrinter, NULL, num, dests) : NULL;
	ok = dest != NULL;
	if (ok) {
		for (i = 0; i < num; i++)
			dests[i].is_default = &dests[i] == dest;
		cupsSetDests(num, dests);
	}
	cupsFreeDests(num, dests);
	errno = ok ? 0 : ERROR_INVALID_PRINTER_NAME;
	return ok;
}

/* Das Handle ist der Name der Queue. */
int OpenPrinter(const char *pPrinterName, char **phPrinter, void *pDefault)
{
	cups_dest_t *dest = pPrinterName != NULL ? cupsGetNamedDest(CUPS_HTTP_DEFAULT, pPrinterName, NULL) : NULL;

	*phPrinter = NULL;
	if (dest == NULL) {
		errno = ERROR_INVALID_PRINTER_NAME;
		return 0;
	}
	cupsFreeDests(1, dest);
	*phPrinter = strdup(pPrinterName);
	errno = 0;
	return 1;
}

int GetPrinter(char *hPrinter, int Level, unsigned char *pPrinter, int cbBuf, int *pcbNeeded)
{
	cups_dest_t *dest;
	const char *values[5];
	char **fields[5];
	PRINTER_INFO_2 *info = (PRINTER_INFO_2 *)pPrinter;
	char *text;
	int i, needed = sizeof(PRINTER_INFO_2);

	if (hPrinter == NULL || (dest = cupsGetNamedDest(CUPS_HTTP_DEFAULT, hPrinter, NULL)) == NULL) {
		errno = ERROR_INVALID_HANDLE;
		return 0;
	}
	if (Level != 2) {
		cupsFreeDests(1, dest);
		errno = ERROR_INVALID_LEVEL;
		return 0;
	}
	values[0] = dest->name;
	values[1] = cupsGetOption("device-uri", dest->num_options, dest->options);
	values[2] = cupsGetOption("printer-make-and-model", dest->num_options, dest->options);
	values[3] = cupsGetOption("printer-info", dest->num_options, dest->options);
	values[4] = cupsGetOption("printer-location", dest->num_options, dest->options);
	for (i = 0; i < 5; i++)
		needed += values[i] != NULL ? (int)strlen(values[i]) + 1 : 0;
	*pcbNeeded = needed;
	if (pPrinter == NULL || cbBuf < needed) {
		cupsFreeDests(1, dest);
		errno = ERROR_INSUFFICIENT_BUFFER;
		return 0;
	}
	/* Die Strings stehen im selben Puffer hinter der Struktur. */
	memset(info, 0, sizeof(PRINTER_INFO_2));
	fields[0] = &info->pPrinterName;
	fields[1] = &info->pPortName;
	fields[2] = &info->pDriverName;
	fields[3] = &info->pComment;
	fields[4] = &info->pLocation;
	text = (char *)(info + 1);
	for (i = 0; i < 5; i++) {
		if (values[i] != NULL) {
			strcpy(text, values[i]);
			*fields[i] = text;
			text += strlen(text) + 1;
		}
	}
	cupsFreeDests(1, dest);
	errno = 0;
	return 1;
}

int ClosePrinter(char *hPrinter)
{
	if (hPrinter == NULL) {
		errno = ERROR_INVALID_HANDLE;
		return 0;
	}
	free(hPrinter);
	errno = 0;
	return 1;
}
