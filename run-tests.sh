#!/usr/bin/env bash
# Installs what is missing, builds everything and runs the tests under Mono (the service stand-in runs meanwhile).
set -u
cd "$(dirname "$0")"
pkgs="mono-devel xvfb xauth gcc make libx11-dev openssl ca-certificates-mono"
if ! dpkg -s $pkgs >/dev/null 2>&1; then
	apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y $pkgs || exit 1
fi
dotnet build AlraTec.slnx -v q -nologo || exit 1
runner="$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
if [ -x stubs/server/start.sh ]; then
	bash stubs/server/setup.sh && bash stubs/server/start.sh || exit 1
	trap 'bash stubs/server/stop.sh' EXIT
fi
MONO_IOMAP=all xvfb-run -a mono "$runner" tests/bin/Debug/net48/Tests.dll -noshadow
