#!/usr/bin/env bash
# Builds AlraLio, the PMS stand-in and the tests, then runs the tests under Mono in Xvfb with Turkish culture
# and the serial stand-in's modem-line library preloaded. Ends with "N passed, N failed"; exits 1 on a failure.
# Each test method runs in a Mono process of its own: the program's read loops never end, and Mono's WinForms
# slows down and at last crashes when the runs of many tests pile up in one process.
# An argument picks the methods whose Class.Method name contains it (for example: bash tests/run.sh CallTests).
set -u
cd "$(dirname "$0")/.."
dotnet build AlraLio.slnx -nologo -v q || exit 1
gcc -shared -fPIC -o /tmp/alralio-modemlines.so stubs/serial/modemlines.c -ldl || exit 1
if [ -z "${DISPLAY:-}" ]; then
  Xvfb :97 -screen 0 1280x1024x24 >/dev/null 2>&1 & xvfb=$!
  export DISPLAY=:97
  sleep 1
fi
methods=$(awk '/public class /{c=$3} /\[(Fact|Theory)\]/{t=1} t && /public void/{match($0,/void [A-Za-z_0-9]+/); print c "." substr($0,RSTART+5,RLENGTH-5); t=0}' \
  tests/AlraLio.Tests/*Tests.cs | grep -F -- "${1:-.}")
cd tests/AlraLio.Tests/bin/Debug/net48
rm -rf results && mkdir results
passed=0; failed=0
attr() { grep -o " $1=\"[0-9]*\"" "$2" | head -1 | tr -dc '0-9'; }
for method in $methods; do
  xml=results/$method.xml
  LANG=tr_TR.UTF-8 LD_PRELOAD=/tmp/alralio-modemlines.so \
    mono xunit.console.exe AlraLio.Tests.dll -noappdomain -nologo -method "AlraLio.Tests.$method" -xml "$xml" &
  runner=$!
  # Mono does not leave on its own after the run (the program's worker threads stay parked): stop it once the results are written
  for _ in $(seq 600); do
    kill -0 $runner 2>/dev/null || break
    grep -q "</assemblies>" "$xml" 2>/dev/null && break
    sleep 1
  done
  sleep 1
  kill -9 $runner 2>/dev/null; wait $runner 2>/dev/null; rc=$?
  if grep -q "</assemblies>" "$xml" 2>/dev/null; then
    passed=$((passed + $(attr passed "$xml"))); failed=$((failed + $(attr failed "$xml") + $(attr errors "$xml")))
  else
    echo "$method: no results (mono exit code $rc)"; failed=$((failed + 1))
  fi
done
[ -n "${xvfb:-}" ] && kill $xvfb
echo "$passed passed, $failed failed"
[ "$failed" -eq 0 ] && [ "$passed" -gt 0 ]
