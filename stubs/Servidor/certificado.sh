#!/usr/bin/env bash
# For the replacement backend (stubs/Servidor): makes a self-signed certificate for 127.0.0.1 and has this machine
# trust it (Debian's update-ca-certificates, as root), so the app's https image downloads reach the server.
# Usage: stubs/Servidor/certificado.sh [folder]   (default /tmp/servidor-substituto); writes certificado.pem, chave.pem.
set -euo pipefail
pasta="${1:-/tmp/servidor-substituto}"
mkdir -p "$pasta"
openssl req -x509 -newkey rsa:2048 -nodes -days 30 -subj "/CN=127.0.0.1" \
  -addext "subjectAltName=IP:127.0.0.1" -addext "basicConstraints=critical,CA:TRUE" \
  -keyout "$pasta/chave.pem" -out "$pasta/certificado.pem" 2>/dev/null
cp "$pasta/certificado.pem" /usr/local/share/ca-certificates/servidor-substituto.crt
update-ca-certificates >/dev/null
echo "$pasta/certificado.pem $pasta/chave.pem"
