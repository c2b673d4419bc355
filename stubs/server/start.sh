#!/bin/sh
# Stand-in of the content service: builds it, starts it in the background (pid in $PIDFILE) and waits until it answers.
# What it records is kept in $STATEFILE (default beside its build output) across restarts.
cd "$(dirname "$0")"
art=${ARTIFACTS:-/tmp/service-stand-in}
pidfile=${PIDFILE:-/tmp/service-stand-in.pid}
dotnet build . --artifacts-path "$art" -nologo -v q >/dev/null || exit 1
dotnet "$art/bin/Server/debug/Server.dll" . "${STATEFILE:-$art/state.json}" >"${LOG:-/tmp/service-stand-in.log}" 2>&1 &
echo $! >"$pidfile"
for i in $(seq 100); do
	kill -0 "$(cat "$pidfile")" 2>/dev/null || break
	curl -s -o /dev/null http://127.0.0.1/ && exit 0
	sleep 0.2
done
echo "the service stand-in did not start; see ${LOG:-/tmp/service-stand-in.log}" >&2
exit 1
