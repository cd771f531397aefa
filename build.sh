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
build 007_BackupSettingsUtil/BackupSettingsUtil.csproj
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
run=(mono out/xunit/xunit.console.exe out/Lornevia.Tests.dll -noshadow -parallel none -xml out/test-results.xml)
status=0
if [ -z "$DISPLAY" ]; then
  timeout 3600 xvfb-run -a -s "-screen 0 1280x1024x24" "${run[@]}" || status=$?
else
  timeout 3600 "${run[@]}" || status=$?
fi
python3 - "$status" <<'PY'
import sys, xml.etree.ElementTree as ET
try:
    a = ET.parse("out/test-results.xml").getroot().find("assembly")
    passed, failed = int(a.get("passed")), int(a.get("failed")) + int(a.get("errors", "0"))
except Exception:
    passed, failed = 0, 1
print(f"{passed} passed, {failed} failed")
sys.exit(1 if failed or int(sys.argv[1]) else 0)
PY
