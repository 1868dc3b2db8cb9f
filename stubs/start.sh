#!/usr/bin/env bash
# Starts the stand-ins that replace the hosts the program talks to (idempotent; loopback only):
# a local certificate authority trusted by the system and by Mono, the cloud host names mapped to
# loopback addresses in /etc/hosts, Azurite serving the storage account's blob and table endpoints
# over HTTPS, the download server, the msiexec stand-in and the SQL Azure stand-in. Run as root.
# State (certificates, data, logs) is kept in stubs/.run.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
run="$here/.run"
mkdir -p "$run"
account=devstoreaccount1

# Local certificate authority and one server certificate for every stand-in name.
if [ ! -f "$run/server.crt" ]; then
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=BackupManager stubs CA" \
    -keyout "$run/ca.key" -out "$run/ca.crt" 2>/dev/null
  openssl req -newkey rsa:2048 -nodes -subj "/CN=stubs" -keyout "$run/server.key" -out "$run/server.csr" 2>/dev/null
  printf 'subjectAltName=DNS:*.blob.core.windows.net,DNS:*.table.core.windows.net,DNS:*.database.windows.net,DNS:download.microsoft.com\nextendedKeyUsage=serverAuth\n' > "$run/server.ext"
  openssl x509 -req -in "$run/server.csr" -CA "$run/ca.crt" -CAkey "$run/ca.key" -CAcreateserial -days 3650 \
    -extfile "$run/server.ext" -out "$run/server.crt" 2>/dev/null
fi
if ! cmp -s "$run/ca.crt" /usr/local/share/ca-certificates/backupmanager-stubs.crt; then
  cp "$run/ca.crt" /usr/local/share/ca-certificates/backupmanager-stubs.crt
  update-ca-certificates >/dev/null 2>&1
  cert-sync /etc/ssl/certs/ca-certificates.crt >/dev/null
fi

# Host names of the cloud services, each on its own loopback address.
hosts="127.0.0.2 $account.blob.core.windows.net
127.0.0.3 $account.table.core.windows.net
127.0.0.4 download.microsoft.com
$(python3 -c 'import json, sys; [print("127.0.0.5 %s.database.windows.net" % name) for name in json.load(open(sys.argv[1]))]' "$here/sqlservers.json")"
{ sed '/# backupmanager-stubs begin/,/# backupmanager-stubs end/d' /etc/hosts
  echo "# backupmanager-stubs begin"; echo "$hosts"; echo "# backupmanager-stubs end"; } > "$run/hosts"
cat "$run/hosts" > /etc/hosts

# msiexec.exe stand-in, found on the PATH by Process.Start.
ln -sf "$here/msiexec.exe" /usr/local/bin/msiexec.exe

# start NAME COMMAND...: starts a stand-in unless it runs already.
start() {
  local name=$1; shift
  if [ -f "$run/$name.pid" ] && kill -0 "$(cat "$run/$name.pid")" 2>/dev/null; then return; fi
  nohup "$@" > "$run/$name.log" 2>&1 &
  echo $! > "$run/$name.pid"
}

# wait_port HOST PORT: waits until a stand-in listens.
wait_port() {
  for _ in $(seq 1 100); do (exec 3<>"/dev/tcp/$1/$2") 2>/dev/null && return; sleep 0.2; done
  echo "nothing listens on $1:$2" >&2; exit 1
}

start azurite node "$(npm root -g)/azurite/dist/src/azurite.js" --disableTelemetry --silent --location "$run/azurite" \
  --cert "$run/server.crt" --key "$run/server.key" --skipApiVersionCheck \
  --blobHost 127.0.0.2 --blobPort 443 --tableHost 127.0.0.3 --tablePort 443 --queueHost 127.0.0.1 --queuePort 10001
wait_port 127.0.0.2 443
wait_port 127.0.0.3 443
start fileserver python3 "$here/fileserver.py" 127.0.0.4 "$run/server.crt" "$run/server.key"
wait_port 127.0.0.4 443
start sqlserver python3 "$here/sqlserver.py" 127.0.0.5 "$run/server.crt" "$run/server.key" "$here/sqlservers.json" "$run/sql"
wait_port 127.0.0.5 1433
