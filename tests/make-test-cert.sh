#!/bin/bash
# Test tooling, not part of the program: puts a self-signed test certificate with its private
# key into the current user's "My" store of Mono (~/.config/.mono/certs/My and keypairs), where
# ESignLibrary.ESign finds it as it would find the token device's certificate.
# The subject is "CN=<NAME>, UID=MST:<MST>": the tax code sits in the UID attribute
# (OID 0.9.2342.19200300.100.1.1) as "MST:<MST>", so Subject.Contains(MST) holds.
# usage: tests/make-test-cert.sh MST [NAME]    (does nothing when a certificate for MST is there)
set -e
mst=${1:?usage: $0 MST [NAME]}
name=${2:-CONG TY $mst}
if certmgr -list -c My 2>/dev/null | grep -q "UID=MST:$mst\b"; then exit 0; fi
dir=$(mktemp -d)
trap 'rm -rf "$dir"' EXIT
openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -keyout "$dir/key.pem" -out "$dir/cert.pem" -subj "/CN=$name/UID=MST:$mst" 2>/dev/null
# Mono 6.8 reads only the older PKCS#12 encryption.
openssl pkcs12 -export -inkey "$dir/key.pem" -in "$dir/cert.pem" -out "$dir/cert.p12" -passout pass:test -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1
certmgr -add -c -p test My "$dir/cert.p12" >/dev/null
certmgr -importKey -p test My "$dir/cert.p12" >/dev/null
echo "test certificate for MST $mst: $(openssl x509 -in "$dir/cert.pem" -noout -serial)"
