#!/bin/bash
# Stands in for dbstart.bat, the toolkit's script that IAPMgr runs to start the DbS study store:
#   [-install] "<toolkit>" "<root>" <port> <licence|skip> <base key|skip> <vsfile key|skip>
# It starts the DbS stand-in (dbserver.exe, beside this toolkit folder) on the port and root, to run until
# dbstop.bat stops it (its process id kept in <temp>/dbserver-<port>.pid), and returns once it listens.
# -install (a Windows service) and the licence arguments have no use here.
[ "$1" = "-install" ] && shift
root=$2 port=$3
dir=$(cd "$(dirname "$0")/.." && pwd)
# a server already on the port is left as it is
(exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null && exit 0
mkdir -p "$root"
nohup mono "$dir/dbserver.exe" -port "$port" -root "$root" -daemon yes >/dev/null 2>&1 &
echo $! > "${TMPDIR:-/tmp}/dbserver-$port.pid"
for i in $(seq 100); do
  (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null && exit 0
  kill -0 $! 2>/dev/null || exit 1
  sleep 0.1
done
exit 1
