#!/usr/bin/env bash
# Starts NxService with the stand-ins it needs (SQL Server on 14330 with a fresh database from db/schema.sql,
# SMTP on 2525, payment gateway and rate sources on 8480), and stops them with it (Ctrl+C).
set -euo pipefail
root="$(cd "$(dirname "$0")/.." && pwd)"
dotnet build "$root/NxBackOffice.slnx" -c Release -v q -nologo
out="$root/NxService/bin/Release/net48"
mkdir -p "$out/run/mail" "$out/run/gateway" "$out/mt5"
[ -f "$out/run/rates.txt" ] || printf 'USD 1\nEUR 0.9\nGBP 0.8\nINR 83.5\nAED 3.6725\n' > "$out/run/rates.txt"
pids=()
trap 'kill "${pids[@]}" 2>/dev/null' EXIT
start() { # name args...: start a stand-in and wait for its READY line
  local name=$1; shift
  dotnet "$root/stubs/$name/bin/Release/net10.0/$name.dll" "$@" > "$out/run/$name.out" 2>&1 &
  pids+=($!)
  until grep -q '^READY' "$out/run/$name.out"; do sleep 0.2; done
  echo "$name: $(grep '^READY' "$out/run/$name.out")"
}
start SqlServer 14330 "$root/db/schema.sql"
start SmtpServer 2525 "$out/run/mail"
start HttpServices 8480 "$out/run/gateway" "$out/run/rates.txt"
cd "$out"
NX_GATEWAY_URL=http://127.0.0.1:8480/ MONO_IOMAP=all mono NxService.exe NxService.ini
