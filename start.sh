#!/usr/bin/env bash
# Starts the control as its users do: the web-site stand-in on 127.0.0.1, the handset's memory in
# run/handset, and the example host (in place of the browser page) pointed at the web site.
# Usage: ./start.sh [cbjloginname] [cbjloginid] [cbjbtnshow]
set -euo pipefail
cd "$(dirname "$0")"
PORT=${PORT:-8765}
dotnet build TORVEBEX.sln -nologo -v q
mkdir -p run/site run/handset
export JB8800_HANDSET=${JB8800_HANDSET:-$PWD/run/handset}
mono stubs/WebSite/bin/Debug/net48/WebSite.exe "$PORT" run/site &
trap 'kill $!' EXIT
cd run
mono ../example/bin/Debug/net48/Example.exe "http://127.0.0.1:$PORT/" "$@"
