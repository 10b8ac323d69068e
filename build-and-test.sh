#!/usr/bin/env bash
# Builds everything and runs all the tests under Mono, inside Xvfb.
set -e
cd "$(dirname "$0")"
dotnet build ChangeSender.slnx -nologo -v q
MONO_IOMAP=all xvfb-run -a dotnet test tests/ChangeSender.Tests --no-build -nologo
