#!/usr/bin/env bash
# Starts the stand-in Outlook with the ChangeSender add-in, as a user would:
# builds, starts the licence server stand-in and points SELDENIX_LICENSE_SERVER at it,
# registers the add-in (regasm's part), then opens the main window with the given mailbox.
# Usage: ./start-outlook.sh [mailbox folder of .eml files, default examples/mailbox]
set -e
cd "$(dirname "$0")"
dotnet build ChangeSender.slnx -nologo -v q
export MONO_IOMAP=all
PORT=${LICENSE_SERVER_PORT:-8731}
mono stubs/LicenseServer/bin/Debug/net48/LicenseServer.exe "$PORT" &
SERVER=$!
trap 'kill $SERVER' EXIT
export SELDENIX_LICENSE_SERVER="http://127.0.0.1:$PORT/"
BIN=src/bin/Debug/net48
mono $BIN/OutlookStandIn.exe --register $BIN/ChangeSender.dll
RUN=""
[ -n "$DISPLAY" ] || RUN="xvfb-run -a"
$RUN mono $BIN/OutlookStandIn.exe --mailbox "${1:-examples/mailbox}"
