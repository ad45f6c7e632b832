#!/usr/bin/env bash
# Starts the PMS web API stand-in (stubs/PmsApi, built by `dotnet build AlraLio.slnx`) on 127.0.0.1:PORT.
# Usage: bash stubs/pms.sh [PORT] [seed.json]
here=$(cd "$(dirname "$0")" && pwd)
exec mono "$here/PmsApi/bin/Debug/net48/PmsApi.exe" "${1:-8700}" ${2:+"$(realpath "$2")"}
