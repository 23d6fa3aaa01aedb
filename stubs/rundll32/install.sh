#!/bin/sh
# Legt den rundll32-Ersatz dorthin, wo Mono "SystemDirectory\rundll32.exe" startet: SystemDirectory
# ist unter Mono leer, und aus "\rundll32.exe" wird /rundll32.exe.
set -e
install -m 755 "$(dirname "$0")/rundll32" /rundll32.exe
