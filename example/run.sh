#!/usr/bin/env bash
# Starts the high-score server stand-in and the game pointed at it; actions are read from standard input.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build -v q -nologo example/example.csproj >&2
dotnet build -v q -nologo stubs/HighScoreServer/HighScoreServer.csproj >&2
dotnet stubs/HighScoreServer/bin/Debug/net10.0/HighScoreServer.dll 8765 >&2 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
sleep 1
export JM_SCORE_URL="${JM_SCORE_URL:-http://127.0.0.1:8765/}"
dotnet example/bin/Debug/net10.0/example.dll
