#!/usr/bin/env bash
# Uruchamia OblaRo na tej maszynie: PostgreSQL z Debiana na 127.0.0.1, zastepczy serwer LiveKit (stubs/LiveKit)
# na http://127.0.0.1:7880 i API (Development) na http://127.0.0.1:5080.
# Logi API: konsola oraz 005_OblaRoApi/src/OblaRo.Api/logs/; logi LiveKit: logs/livekit-stub.log. Zatrzymanie: Ctrl+C.
set -euo pipefail
cd "$(dirname "$0")"

if ! command -v pg_ctlcluster >/dev/null 2>&1; then
    apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y postgresql
fi
WERSJA_PG=$(ls /usr/lib/postgresql | sort -n | tail -1)
pg_ctlcluster "$WERSJA_PG" main status >/dev/null 2>&1 || pg_ctlcluster "$WERSJA_PG" main start

psql_admin() { su postgres -c "psql -tAc \"$1\""; }
[ "$(psql_admin "SELECT 1 FROM pg_roles WHERE rolname='oblaro'")" = 1 ] || psql_admin "CREATE ROLE oblaro LOGIN PASSWORD 'oblaro-dev'"
[ "$(psql_admin "SELECT 1 FROM pg_database WHERE datname='oblaro'")" = 1 ] || psql_admin "CREATE DATABASE oblaro OWNER oblaro"

mkdir -p logs
dotnet run --project stubs/LiveKit --urls http://127.0.0.1:7880 > logs/livekit-stub.log 2>&1 &
PID_LIVEKIT=$!
trap 'kill $PID_LIVEKIT 2>/dev/null || true' EXIT

ASPNETCORE_ENVIRONMENT=Development dotnet run --project 005_OblaRoApi/src/OblaRo.Api --urls http://127.0.0.1:5080
