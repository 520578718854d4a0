#!/usr/bin/env bash
# Starts the client (Start/) logged in as the user given as first argument (default: UserID in
# Start/App.config). The stand-in server (stubs/ImServer) at the configured ServerAddress is
# started first unless one already answers there (so a second client can join it), and is
# stopped when this client exits. Runs on $DISPLAY, or under xvfb-run when it is unset.
set -e
cd "$(dirname "$0")"
client=Start/bin/Debug/net48/TorsaNor.Start.exe
server=stubs/ImServer/bin/Debug/net10.0/ImServer.dll
[ -f "$client" ] && [ -f "$server" ] || dotnet build TorsaNor.sln -nologo -v q -clp:ErrorsOnly
url=$(sed -nE 's/.*key="ServerAddress" value="([^"]+)".*/\1/p' "$client.config")
pid=
if ! curl -s -o /dev/null "$url"; then
  dotnet "$server" --urls "$url" &
  pid=$!
  trap 'kill $pid' EXIT
  for _ in $(seq 100); do curl -s -o /dev/null "$url" && break; sleep 0.2; done
fi
export MONO_IOMAP=all
cmd=(mono "$client" "$@")
if [ -n "$DISPLAY" ]; then "${cmd[@]}"; else xvfb-run -a -s "-screen 0 1280x1024x24" "${cmd[@]}"; fi
