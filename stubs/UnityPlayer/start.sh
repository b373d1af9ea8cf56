#!/usr/bin/env bash
# The start: builds, starts the game-server stand-in on 127.0.0.1:5080 (the port the shipped config names),
# then the player (the host's part, waking Bootstrap) against it for the given seconds (default 60).
set -euo pipefail
cd "$(dirname "$0")/../.."
dotnet build Quatatia.slnx -v q -nologo -clp:ErrorsOnly
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll 5080 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
for i in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/5080) 2>/dev/null && break; sleep 0.2; done
dotnet stubs/UnityPlayer/bin/Debug/net10.0/UnityPlayer.dll "${1:-60}"
