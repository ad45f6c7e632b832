#!/usr/bin/env bash
# Stand-in for a serial-port PBX (no serial line here): a socat pty pair.
# The program opens /tmp/ttyAlraLio as its port ("Santral Port Name"), run with
#   LD_PRELOAD=/tmp/alralio-modemlines.so (built here from stubs/serial/modemlines.c);
# the PBX end is /tmp/ttyPBX. Everything the program sends is printed (control characters as ^B, ^C ...);
# with FILE, its lines are written to the program one every DELAY seconds, framed STX line CR LF ETX.
# Usage: bash stubs/serial.sh [FILE] [DELAY]
here=$(cd "$(dirname "$0")" && pwd)
gcc -shared -fPIC -o /tmp/alralio-modemlines.so "$here/serial/modemlines.c" -ldl || exit 1
socat pty,raw,echo=0,link=/tmp/ttyAlraLio pty,raw,echo=0,link=/tmp/ttyPBX &
socat_pid=$!
trap 'kill $socat_pid 2>/dev/null' EXIT
for _ in $(seq 50); do [ -e /tmp/ttyPBX ] && break; sleep 0.1; done
echo "serial stand-in: program side /tmp/ttyAlraLio, PBX side /tmp/ttyPBX" >&2
cat -v /tmp/ttyPBX &
if [ -n "$1" ]; then
  sleep "${2:-3}"
  while IFS= read -r line || [ -n "$line" ]; do
    printf '\002%s\r\n\003' "$line" > /tmp/ttyPBX
    echo "[pbx] played: $line" >&2
    sleep "${2:-3}"
  done < "$1"
fi
wait
