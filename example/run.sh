#!/usr/bin/env bash
# The start: builds the game, starts the server stand-in on 127.0.0.1:5080 beside it, and runs the
# example with the server as its HTTP proxy and FACEBOOK_USER set to an example account (unless given).
set -e
cd "$(dirname "$0")/.."
dotnet build example -nologo -v q >/dev/null
dotnet build stubs/Server -nologo -v q >/dev/null
dotnet stubs/Server/bin/Debug/net10.0/Server.dll 5080 >/dev/null &
server=$!
trap 'kill $server' EXIT
sleep 0.5
http_proxy=http://127.0.0.1:5080 FACEBOOK_USER="${FACEBOOK_USER-Sam Example}" dotnet example/bin/Debug/net10.0/Example.dll "$@"
