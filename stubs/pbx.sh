#!/usr/bin/env bash
# Stand-in for a PBX on a TCP link (the real exchange cannot be had here).
# Listens on 127.0.0.1:PORT; once the program connects it plays the lines of FILE to it, each in one write framed
# STX line CR LF ETX as a PBX sends them, and prints everything the program sends (control characters shown as
# ^B STX, ^C ETX, ^E ENQ, ^F ACK). It pauses DELAY seconds before each line and, as a PBX does, plays the next one
# only after the program has ACKed this one (ACKs counted beyond the ENQ ACK that opens each link); it waits at
# most 30 s, since the Samsung call-record link and FIAS are never ACKed.
# Usage: bash stubs/pbx.sh PORT FILE [DELAY]
if [ "$1" = "--play" ]; then
  sent=$(mktemp); trap 'rm -f "$sent"' EXIT
  tee "$sent" | cat -v >&2 &
  acked() { echo $(($(tr -dc '\006' < "$sent" | wc -c) - $(tr -dc '\005' < "$sent" | wc -c))); }
  played=0
  while IFS= read -r line || [ -n "$line" ]; do
    sleep "$3"
    env printf '\002%s\r\n\003' "$line"
    echo "[pbx] played: $line" >&2
    played=$((played + 1)); start=$SECONDS
    while [ "$(acked)" -lt $played ] && [ $((SECONDS - start)) -lt 30 ]; do sleep 0.1; done
  done < "$2"
  wait
  exit 0
fi
file=$(realpath "$2")
exec socat TCP-LISTEN:"$1",bind=127.0.0.1,reuseaddr,fork EXEC:"bash $(realpath "$0") --play $file ${3:-3}"
