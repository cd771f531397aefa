#!/bin/bash
# Stands in for dcstop.bat, the toolkit's script that IAPMgr and the DICOM node editor run to stop the DcS DICOM
# server:
#   "<toolkit>" <port>
# It ends the DcS stand-in that dcstart.bat started on the port.
pidfile="${TMPDIR:-/tmp}/dcserver-$2.pid"
[ -f "$pidfile" ] || exit 1
kill "$(cat "$pidfile")" 2>/dev/null
rm -f "$pidfile"
