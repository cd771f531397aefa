#!/usr/bin/env bash
# Starts the program under Mono: no argument or one starts the hub ("true" keeps it running when its conversations
# end); "guid identifier parent" runs a product, as lornevia.c4.Main.main decides. Under Xvfb when there is no DISPLAY.
cd "$(dirname "$0")"
export MONO_IOMAP=all
if [ -z "$DISPLAY" ]; then
  exec xvfb-run -a -s "-screen 0 1280x1024x24" mono out/lornevia.c4.exe "$@"
fi
exec mono out/lornevia.c4.exe "$@"
