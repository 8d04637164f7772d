#!/bin/bash
# Test tooling, not part of the program: puts a self-signed test certificate with its private
# key into the current user's "My" store of Mono (~/.config/.mono/certs/My and keypairs), where
# ESignLibrary.ESign finds it as it would find the token device's certificate.
# The subject is "CN=<NAME>, UID=MST:<MST>": the tax code sits in the UID attribute
# (OID 0.9.2342.19200300.100.1.1) as "MST:<MST>", so Subject.Contains(MST) holds.
# usage: tests/make-test-cert.sh MST [NAME]    (does nothing when a certificate for MST with its
# key is there)
set -e
mst=${1:?usage: $0 MST [NAME]}
name=${2:-CONG TY $mst}
# Prints "paired" when Mono finds a certificate for MST with its private key in the store, and
# takes out those whose key it does not pair with them: Mono 6.8 cannot use some keys (seen with
# a DQ value starting with a 0x00 byte), so a new key is made until it can.
paired() {
  MST=$mst csharp -e 'var s = new System.Security.Cryptography.X509Certificates.X509Store("My"); s.Open(System.Security.Cryptography.X509Certificates.OpenFlags.ReadWrite); bool ok = false; foreach (var c in new System.Security.Cryptography.X509Certificates.X509Certificate2Collection(s.Certificates)) if (c.Subject.Contains("MST:" + System.Environment.GetEnvironmentVariable("MST"))) { if (c.HasPrivateKey) ok = true; else s.Remove(c); } System.Console.Write(ok ? "paired" : "");'
}
dir=$(mktemp -d)
trap 'rm -rf "$dir"' EXIT
for try in 1 2 3 4 5 6 7 8 9 10; do
  if [ "$(paired)" = paired ]; then
    [ -z "$serial" ] || echo "test certificate for MST $mst: $serial"
    exit 0
  fi
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -keyout "$dir/key.pem" -out "$dir/cert.pem" -subj "/CN=$name/UID=MST:$mst" 2>/dev/null
  # Mono 6.8 reads only the older PKCS#12 encryption.
  openssl pkcs12 -export -inkey "$dir/key.pem" -in "$dir/cert.pem" -out "$dir/cert.p12" -passout pass:test -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1
  certmgr -add -c -p test My "$dir/cert.p12" >/dev/null
  certmgr -importKey -p test My "$dir/cert.p12" >/dev/null
  serial=$(openssl x509 -in "$dir/cert.pem" -noout -serial)
done
echo "$0: Mono paired none of the keys made for MST $mst" >&2
exit 1
