#!/usr/bin/env bash
# Builds AlraLio, the PMS stand-in and the tests, then runs the tests under Mono in Xvfb with Turkish culture
# and the serial stand-in's modem-line library preloaded. Ends with "N passed, N failed"; exits 1 on a failure.
# Extra arguments go to the xunit console runner (for example -class AlraLio.Tests.CallTests).
set -u
cd "$(dirname "$0")/.."
dotnet build AlraLio.slnx -nologo -v q || exit 1
gcc -shared -fPIC -o /tmp/alralio-modemlines.so stubs/serial/modemlines.c -ldl || exit 1
if [ -z "${DISPLAY:-}" ]; then
  Xvfb :97 -screen 0 1280x1024x24 >/dev/null 2>&1 & xvfb=$!
  export DISPLAY=:97
  sleep 1
fi
cd tests/AlraLio.Tests/bin/Debug/net48
rm -f results.xml
LANG=tr_TR.UTF-8 LD_PRELOAD=/tmp/alralio-modemlines.so mono xunit.console.exe AlraLio.Tests.dll -noappdomain -xml results.xml "$@" &
runner=$!
# Mono does not leave on its own after the run (the program's worker threads stay parked): stop it once the results are written
for _ in $(seq 2400); do
  kill -0 $runner 2>/dev/null || break
  grep -q "</assemblies>" results.xml 2>/dev/null && break
  sleep 1
done
sleep 1
kill -9 $runner 2>/dev/null
[ -n "${xvfb:-}" ] && kill $xvfb
attr() { grep -o " $1=\"[0-9]*\"" results.xml | head -1 | tr -dc '0-9'; }
if [ ! -s results.xml ]; then echo "0 passed, 1 failed"; exit 1; fi
passed=$(attr passed); failed=$(($(attr failed) + $(attr errors)))
echo "$passed passed, $failed failed"
[ "$failed" -eq 0 ] && [ "$passed" -gt 0 ]
