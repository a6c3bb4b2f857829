#!/bin/bash
# Starts the back end: PostgreSQL, the database and its schema, the build, fastcgi-mono-server4 and nginx.
# Usage: ./start.sh [--reset]   (--reset drops the database and loads db/schema.sql again)
# PORT (8090), FCGI_PORT (9010), SHOP_PORT (8091) and DB_NAME (selmelin) may be set in the environment.
set -e
ROOT="$(cd "$(dirname "$0")" && pwd)"
PORT="${PORT:-8090}"; FCGI_PORT="${FCGI_PORT:-9010}"; SHOP_PORT="${SHOP_PORT:-8091}"; DB_NAME="${DB_NAME:-selmelin}"
RUN="$ROOT/run"
mkdir -p "$RUN" "$ROOT/src/logs" "$ROOT/src/mail" "$ROOT/src/zipCache"

service postgresql start >/dev/null
for i in $(seq 30); do su postgres -c "pg_isready -q" && break; sleep 1; done
psql_admin() { su postgres -c "psql -qtA -v ON_ERROR_STOP=1 $*"; }
[ "$(psql_admin "-c \"select 1 from pg_roles where rolname='selmelin'\"")" = 1 ] ||
    psql_admin "-c \"create role selmelin login password 'selmelin'\""
[ "$1" = "--reset" ] && psql_admin "-c 'drop database if exists $DB_NAME with (force)'"
if [ "$(psql_admin "-c \"select 1 from pg_database where datname='$DB_NAME'\"")" != 1 ]; then
    psql_admin "-c 'create database $DB_NAME owner selmelin'"
    PGPASSWORD=selmelin psql -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -U selmelin -d "$DB_NAME" -f "$ROOT/db/schema.sql" >/dev/null
fi

dotnet build "$ROOT/src/SELMELIN.Api.csproj" -nologo -v q -clp:ErrorsOnly

"$ROOT/stop.sh" 2>/dev/null || true
cd "$ROOT/src"
MONO_IOMAP=all nohup fastcgi-mono-server4 --applications=/:"$ROOT/src" --socket=tcp:127.0.0.1:$FCGI_PORT \
    >"$RUN/fastcgi.log" 2>&1 &
echo $! >"$RUN/fastcgi.pid"
sed -e "s#@RUN@#$RUN#g; s#@ROOT@#$ROOT#g; s#@PORT@#$PORT#g; s#@FCGI_PORT@#$FCGI_PORT#g; s#@SHOP_PORT@#$SHOP_PORT#g" \
    "$ROOT/nginx.conf" >"$RUN/nginx.conf"
nginx -c "$RUN/nginx.conf" -p "$RUN"
for i in $(seq 60); do curl -sf -o /dev/null "http://127.0.0.1:$PORT/api/PingTest" && break; sleep 1; done
echo "SELMELIN.Api is running at http://127.0.0.1:$PORT/ (e.g. http://127.0.0.1:$PORT/api/v1/pingtest)"
