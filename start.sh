#!/usr/bin/env bash
# Starts the example host: ./start.sh [--port N] [--settings FILE]
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build example/ExampleHost.csproj -nologo -v q >/dev/null || exit 1
run=(mono example/bin/Debug/net48/ExampleHost.exe "$@")
[ -z "$DISPLAY" ] && run=(xvfb-run -a "${run[@]}")
exec "${run[@]}"
