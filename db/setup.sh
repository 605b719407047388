#!/usr/bin/env bash
# Makes the service's PostgreSQL role and database (as in App.config) when they are missing:
# the SQL Server stand-in's SQL (stubs/sqlserver/tsql.sql), then db/schema.sql. Run as root on this machine.
set -euo pipefail
cd "$(dirname "$0")/.."
runuser -u postgres -- psql -qtc "SELECT 1 FROM pg_roles WHERE rolname = 'restservice'" | grep -q 1 ||
  runuser -u postgres -- psql -qc "CREATE ROLE restservice LOGIN PASSWORD 'restservice' CREATEDB"
if ! runuser -u postgres -- psql -qtc "SELECT 1 FROM pg_database WHERE datname = 'restservice'" | grep -q 1; then
  runuser -u postgres -- createdb -O restservice restservice
  PGPASSWORD=restservice psql -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -U restservice restservice -f stubs/sqlserver/tsql.sql -f db/schema.sql
fi
