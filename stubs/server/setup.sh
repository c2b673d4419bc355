#!/bin/sh
# Stand-in of the content service: maps its host names to 127.0.0.1 and makes and trusts its certificates (as root; idempotent).
set -e
hosts="secure.example member.content.example secure.auth-service.example secure.mailservice.example secure.service.example
 secure.presets.example secure.content-library.example audio.content.example content.example www.content.example
 static.content.example portal.example www.portal.example secure.sessionhost.example download.example"
hosts=$(echo $hosts)
grep -v "# service stand-in" /etc/hosts > /tmp/hosts.$$ || true
echo "127.0.0.1 $hosts # service stand-in" >> /tmp/hosts.$$
cat /tmp/hosts.$$ > /etc/hosts && rm /tmp/hosts.$$
d=/etc/ssl/service-stand-in
mkdir -p $d && cd $d
[ -f ca.key ] || openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -keyout ca.key -out ca.crt -subj "/CN=Content service stand-in CA" \
	-addext basicConstraints=critical,CA:TRUE -addext keyUsage=critical,keyCertSign,cRLSign 2>/dev/null
echo "subjectAltName=DNS:$(echo $hosts | sed 's/ /,DNS:/g')" > server.ext
echo "extendedKeyUsage=serverAuth" >> server.ext
openssl req -newkey rsa:2048 -nodes -keyout server.key -subj "/CN=secure.example" 2>/dev/null |
	openssl x509 -req -CA ca.crt -CAkey ca.key -CAcreateserial -days 825 -extfile server.ext -out server.crt 2>/dev/null
cp ca.crt /usr/local/share/ca-certificates/service-stand-in.crt
update-ca-certificates >/dev/null 2>&1
