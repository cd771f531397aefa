#!/bin/bash
# Stands in for dcstart.bat, the toolkit's script that IAPMgr runs to start the DcS DICOM server:
#   "<toolkit>" "<config>" <port> <name> <DbS port> <licence|skip> <base key|skip>
# The DcS stand-in is dcmtk's storescp: a DICOM peer on the port, under the server's name as AE title, answering
# verification and storing what it is sent as files in <config>/incoming (not into the DbS store). It runs until
# dcstop.bat stops it (its process id kept in <temp>/dcserver-<port>.pid); this returns once it listens.
config=$2 port=$3 name=$4
# a server already on the port is left as it is
(exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null && exit 0
mkdir -p "$config/incoming"
nohup storescp -aet "$name" -od "$config/incoming" "$port" >/dev/null 2>&1 &
echo $! > "${TMPDIR:-/tmp}/dcserver-$port.pid"
for i in $(seq 100); do
  (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null && exit 0
  kill -0 $! 2>/dev/null || exit 1
  sleep 0.1
done
exit 1
