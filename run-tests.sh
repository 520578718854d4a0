#!/usr/bin/env bash
# Builds the whole solution, then runs every xunit test under Mono (in xvfb-run when there is no display).
set -eo pipefail
cd "$(dirname "$0")"
dotnet build TorsaNor.sln -nologo -v q -clp:ErrorsOnly
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
cmd=(mono "$runner" tests/TorsaNor.Tests/bin/Debug/net48/TorsaNor.Tests.dll -noshadow -noappdomain "$@")
export MONO_IOMAP=all
if [ -n "$DISPLAY" ]; then "${cmd[@]}"; else xvfb-run -a -s "-screen 0 1280x1024x24" "${cmd[@]}"; fi
