#!/usr/bin/env bash
# Starts the program under Mono: no argument or one starts the hub ("true" keeps it running when its conversations
# end); "guid identifier parent" runs a product, as lornevia.c4.Main.main decides. Under Xvfb when there is no DISPLAY.
cd "$(dirname "$0")"
export MONO_IOMAP=all
# No X input method: the program runs WinForms message loops on several threads (splash screen, toolkit), and
# Mono's XIM event filtering crashes when they share one.
export MONO_WINFORMS_XIM_STYLE=disabled
# Mono takes its culture from the locale; C/POSIX gives the invariant culture, which names no language for the
# program's locale resource lookups (a Windows user always has one): run under en_US then.
case "${LC_ALL:-${LANG:-C}}" in C|C.*|POSIX) unset LC_ALL; export LANG=en_US.UTF-8 ;; esac
if [ -z "$DISPLAY" ]; then
  exec xvfb-run -a -s "-screen 0 1280x1024x24" mono out/lornevia.c4.exe "$@"
fi
exec mono out/lornevia.c4.exe "$@"
