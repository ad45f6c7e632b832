#!/usr/bin/env bash
# Stand-in for a PBX on a TCP link (the real exchange cannot be had here).
# Listens on 127.0.0.1:PORT; once the program connects it plays the lines of FILE to it, one every DELAY
# seconds, framed STX line CR LF ETX as a PBX sends them, and prints everything the program sends
# (control characters shown as ^B STX, ^C ETX, ^E ENQ, ^F ACK).
# Usage: bash stubs/pbx.sh PORT FILE [DELAY]
if [ "$1" = "--play" ]; then
  cat -v <&0 >&2 &
  sleep "$3"
  while IFS= read -r line || [ -n "$line" ]; do
    printf '\002%s\r\n\003' "$line"
    echo "[pbx] played: $line" >&2
    sleep "$3"
  done < "$2"
  wait
  exit 0
fi
file=$(realpath "$2")
exec socat TCP-LISTEN:"$1",bind=127.0.0.1,reuseaddr,fork EXEC:"bash $(realpath "$0") --play $file ${3:-3}"
