#!/bin/bash
# Stands in for dbstop.bat, the toolkit's script that IAPMgr runs to stop the DbS study store:
#   "<toolkit>" <port>
# It ends the DbS stand-in that dbstart.bat started on the port (the store keeps its rows on disk as it goes).
pidfile="${TMPDIR:-/tmp}/dbserver-$2.pid"
[ -f "$pidfile" ] || exit 1
kill "$(cat "$pidfile")" 2>/dev/null
rm -f "$pidfile"
