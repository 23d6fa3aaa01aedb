#!/bin/sh
# Trägt den Reader-Ersatz dort ein, wo PrintImage ihn sucht: Standardwert von
# HKCR\Software\Adobe\Acrobat\Exe in Monos Registry.
set -e
dir="$(cd "$(dirname "$0")" && pwd)"
chmod +x "$dir/acrobat"
csharp -e 'Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(@"Software\Adobe\Acrobat\Exe").SetValue("", "'"$dir"'/acrobat");'
