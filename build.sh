#!/usr/bin/env bash
# Installs what the build and the program need (as root) and builds everything.
cd "$(dirname "$0")"
pkgs="mono-devel xvfb xauth gcc make libx11-dev openssl curl ca-certificates-mono"
if ! dpkg -s $pkgs >/dev/null 2>&1; then
	apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y $pkgs || exit 1
fi
[ -e /etc/asound.conf ] || cp stubs/alsa/asound.conf /etc/asound.conf
dotnet build AlraTec.slnx -v q -nologo
