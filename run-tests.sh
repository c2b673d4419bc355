#!/usr/bin/env bash
# Installs what is missing, builds everything and runs the tests under Mono (the service stand-in runs meanwhile).
set -u
cd "$(dirname "$0")"
./build.sh || exit 1
runner="$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
# The tests' stand-in keeps a state of its own that begins empty on each run.
export STATEFILE=/tmp/service-stand-in-tests.json
rm -f "$STATEFILE"
bash stubs/server/setup.sh && bash stubs/server/start.sh || exit 1
trap 'bash stubs/server/stop.sh' EXIT
export PATH="$PWD/stubs/browser:$PATH"
MONO_IOMAP=all xvfb-run -a mono "$runner" tests/bin/Debug/net48/Tests.dll -noshadow
