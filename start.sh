#!/usr/bin/env bash
# Starts the service: starts PostgreSQL and makes the database when missing (db/setup.sh), builds the service,
# then runs RestService.exe under Mono at the address set in App.config.
set -euo pipefail
cd "$(dirname "$0")"
pg_isready -q -h 127.0.0.1 || service postgresql start
db/setup.sh
dotnet build RestService.csproj
cd bin/Debug/net48
exec mono RestService.exe
