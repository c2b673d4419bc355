#!/bin/sh
# Stand-in of the content service: stops the process that start.sh started.
pidfile=${PIDFILE:-/tmp/service-stand-in.pid}
[ -f "$pidfile" ] && kill "$(cat "$pidfile")" && rm -f "$pidfile"
