#!/usr/bin/env bash
# Starts the app: the show.php stand-in (stubs/kinodata) on a loopback port, then the phone (stubs/PhoneHost),
# which reaches the server through http_proxy; the server stops when the phone does. GPS_POSITION and
# ISOLATED_STORAGE_DIR pass through. Gestures are read from standard input.
set -e
cd "$(dirname "$0")/.."
port=${KINODATA_PORT:-5080}
build=$(dotnet build programKin.slnx -v quiet -nologo 2>&1) || { echo "$build" >&2; exit 1; }
dotnet stubs/kinodata/bin/Debug/net10.0/kinodata.dll "$port" >/dev/null &
server=$!
trap 'kill $server' EXIT
until (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; do sleep 0.2; done
http_proxy="http://127.0.0.1:$port" dotnet stubs/PhoneHost/bin/Debug/net10.0/PhoneHost.dll
