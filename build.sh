#!/usr/bin/env bash
# Builds everything into out/: the program (lornevia.c4.exe), the J# runtime stand-in and the other stand-ins,
# BackupSettingsUtil.exe and the native stand-ins (lib<name>.so). "bash build.sh test" also runs every test under
# Mono (under Xvfb when there is no DISPLAY) and ends with a line "N passed, N failed".
set -eo pipefail
cd "$(dirname "$0")"
root=$(pwd)
mkdir -p out
build() { dotnet build "$1" -nologo -v q -clp:ErrorsOnly -p:WarningLevel=0; }
build lornevia.csproj
build BackupSettingsUtil/BackupSettingsUtil.csproj
for p in stubs/*/*.csproj; do
  case "$p" in stubs/vjslib/*) ;; *) build "$p" ;; esac
done
# The toolkit's server scripts (stand-ins) go where IAPMgr looks for them: the folder "toolkit" beside the program.
mkdir -p out/toolkit && cp -p stubs/toolkit/* out/toolkit/
for d in stubs/native/*/; do
  [ -d "$d" ] || continue
  name=$(basename "$d")
  # A stand-in that hands on to Debian libraries names their -l flags in its file "libs".
  gcc -shared -fPIC -O2 -o "out/lib$name.so" "$d"*.c -lm -lpthread $(cat "$d"libs 2>/dev/null || true)
done
[ "$1" = test ] || exit 0
build tests/Lornevia.Tests/Lornevia.Tests.csproj
export MONO_IOMAP=all
# No X input method: the program runs WinForms message loops on several threads (splash screen, toolkit), and
# Mono's XIM event filtering crashes when they share one.
export MONO_WINFORMS_XIM_STYLE=disabled
# Mono takes its culture from the locale; C/POSIX gives the invariant culture, which names no language for the
# program's locale resource lookups (a Windows user always has one): run under en_US then.
case "${LC_ALL:-${LANG:-C}}" in C|C.*|POSIX) unset LC_ALL; export LANG=en_US.UTF-8 ;; esac
# Each test class runs in a process of its own, as each product of the program does: the classes start the program's
# singletons (hub, toolkit, products) in their own ways, which one process would share between them.
# The test classes: the top-level classes named "...Tests".
classes=$(sed -nE 's/^    public (sealed )?class (\w+Tests)\b.*/Lornevia.Tests.\2/p' tests/Lornevia.Tests/*.cs)
rm -f out/test-results-*.xml
# A process that Mono ends while it unloads the test domain (a WinForms finalizer failing there) writes no results:
# its class runs once more. A process that ignores the timeout's TERM (seen once: Mono stuck in libgdiplus after a SIGABRT) is
# killed 30 s later.
runall='for c in "$@"; do
  for run in 1 2; do
    timeout -k 30 900 mono out/xunit/xunit.console.exe out/Lornevia.Tests.dll -noshadow -parallel none -class "$c" \
      -xml "out/test-results-$c.xml" || echo "$c: exit $?" >> out/test-exits.txt
    [ -f "out/test-results-$c.xml" ] && break
  done
done'
rm -f out/test-exits.txt
if [ -z "$DISPLAY" ]; then
  # The pointer rests in the screen's corner, off the splash screen that a product opens at the centre (where Xvfb puts
  # the pointer) on a thread of its own: Mono's X11 driver fails when two threads pump the hover of the one pointer
  # (the splash's loop ended with an ArgumentNullException in its hover timer, and it never closed). -noreset: else the
  # server resets when its last client (xdotool, then each test process) leaves, and the pointer is back at the centre.
  xvfb-run -a -s "-screen 0 1280x1024x24 -noreset" bash -c "xdotool mousemove 1279 1023; $runall" runall $classes
else
  bash -c "$runall" runall $classes
fi
python3 - $classes <<'PY'
import sys, os, xml.etree.ElementTree as ET
passed = failed = 0
for c in sys.argv[1:]:
    try:
        a = ET.parse(f"out/test-results-{c}.xml").getroot().find("assembly")
        passed += int(a.get("passed")); failed += int(a.get("failed")) + int(a.get("errors", "0"))
        for t in a.iter("test"):
            if t.get("result") == "Fail": print(f"FAILED {t.get('name')}: {t.findtext('failure/message', '').strip()}")
    except Exception:
        print(f"{c}: no results"); failed += 1
if os.path.exists("out/test-exits.txt"): print(open("out/test-exits.txt").read(), end="")
print(f"{passed} passed, {failed} failed")
sys.exit(1 if failed else 0)
PY
