#!/bin/bash
# Starts BootManagerGUI with the target stand-in (stubs/TargetStub) on a virtual serial link.
# Usage: ./start.sh [targetId]   (the targets are listed in TargetDevices.xml; default 1)
set -e
cd "$(dirname "$0")"
dotnet build src/BootManagerGUI.csproj
dotnet build stubs/TargetStub/TargetStub.csproj
gcc -shared -fPIC -o stubs/ptymodem.so stubs/ptymodem.c -ldl

LINK=/tmp/bootmanager
socat pty,raw,echo=0,link=$LINK-target pty,raw,echo=0,link=$LINK-host &
SOCAT=$!
trap 'kill $SOCAT $TARGET 2>/dev/null' EXIT
sleep 1
mono stubs/TargetStub/bin/Debug/net48/TargetStub.exe $LINK-target "${1:-1}" &
TARGET=$!

echo "Type $LINK-host in the port box, then Connect."
XVFB=""
if [ -z "$DISPLAY" ]; then
    XVFB="xvfb-run -a"
fi
$XVFB env LD_PRELOAD="$PWD/stubs/ptymodem.so" mono src/bin/Debug/net48/BootManagerGUI.exe
