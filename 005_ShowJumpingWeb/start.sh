#!/usr/bin/env bash
# Local run: Azurite's table service (npm) on 127.0.0.1:10002 with an empty Users table, and the web
# app on http://127.0.0.1:5000 (ASPNETCORE_URLS to change it); Ctrl+C stops both.
# While it runs, `bash start.sh user NAME "DISPLAY NAME" 2027-12-31` adds a row to the Users table
# (a licensed account until that date; a past date: licence expired).
set -euo pipefail
cd "$(dirname "$0")"
account=devstoreaccount1
key=Eby8vdM02xNOcqFlqUwJPLlmEtlCDXJ1OUzFT50uSRZ6IFsuFq2UVErCz4I6tq/K1SZFPTOtr/KBHBeksoGMGw==

table_post() { # path json: a Table Storage POST signed with Azurite's well-known development key
  local date sig
  date=$(LC_ALL=C TZ=GMT date '+%a, %d %b %Y %H:%M:%S GMT')
  sig=$(printf '%s\n/%s/%s/%s' "$date" "$account" "$account" "$1" \
    | openssl dgst -sha256 -mac HMAC -macopt "hexkey:$(echo "$key" | base64 -d | od -An -tx1 | tr -d " \n")" -binary | base64)
  curl -sS -o /dev/null -w '%{http_code}\n' -X POST "http://127.0.0.1:10002/$account/$1" \
    -H "x-ms-date: $date" -H 'x-ms-version: 2019-02-02' -H "Authorization: SharedKeyLite $account:$sig" \
    -H 'Content-Type: application/json' -H 'Accept: application/json;odata=nometadata' -d "$2"
}

if [ "${1:-}" = user ]; then
  table_post Users "{\"PartitionKey\":\"users\",\"RowKey\":\"$2\",\"DisplayName\":\"$3\",\"ValidUntil@odata.type\":\"Edm.DateTime\",\"ValidUntil\":\"${4}T00:00:00Z\"}"
  exit
fi

[ -x node_modules/.bin/azurite-table ] || npm install --no-save --no-package-lock --no-audit --no-fund azurite@3.37.0
node_modules/.bin/azurite-table --silent --inMemoryPersistence --tableHost 127.0.0.1 --tablePort 10002 &
azurite_pid=$!
trap 'kill $azurite_pid' EXIT
until table_post Tables '{"TableName":"Users"}' >/dev/null 2>&1; do sleep 0.5; done
ASPNETCORE_URLS=${ASPNETCORE_URLS:-http://127.0.0.1:5000} dotnet run --project ShowJumping.Web.csproj
