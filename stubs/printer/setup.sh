#!/bin/sh
# Richtet den Ersatzdrucker ein: startet cupsd, falls er nicht läuft, und legt die CUPS-Queue
# auf dem cups-pdf-Backend mit der eigenen PPD an. Name: $SF_PRINTER oder SFPrinter.
set -e
name="${SF_PRINTER:-SFPrinter}"
dir="$(cd "$(dirname "$0")" && pwd)"
if ! lpstat -r 2>/dev/null | grep -q "is running"; then
	cupsd
	for i in 1 2 3 4 5 6 7 8 9 10; do lpstat -r 2>/dev/null | grep -q "is running" && break; sleep 1; done
fi
lpadmin -p "$name" -E -v cups-pdf:/ -P "$dir/SFPrinter.ppd"
# Nur mit einer Duplex-Option am Ziel meldet Mono CanDuplex.
lpoptions -p "$name" -o Duplex=None >/dev/null
lpstat -p "$name"
