#!/usr/bin/env bash
# Starts AlraTec.exe under Mono with its stand-ins: the service stand-in first, then the program (under Xvfb
# where there is no display). The profile folder is $ZENROLIO_APPDATA_DIR (default ~/.zenrolio).
set -u
cd "$(dirname "$0")"
./build.sh || exit 1
bash stubs/server/setup.sh || exit 1
# A second start (a second instance) uses the stand-in the first one started.
if ! curl -s -o /dev/null http://127.0.0.1/; then
	bash stubs/server/start.sh || exit 1
	trap "bash '$PWD/stubs/server/stop.sh'" EXIT
fi
export ZENROLIO_APPDATA_DIR="${ZENROLIO_APPDATA_DIR:-$HOME/.zenrolio}" MONO_IOMAP=all
mkdir -p "$ZENROLIO_APPDATA_DIR"
export PATH="$PWD/stubs/browser:$PATH"
cd AlraTec/bin/Debug/net48
if [ -n "${DISPLAY:-}" ]; then mono AlraTec.exe "$@"; else xvfb-run -a mono AlraTec.exe "$@"; fi
