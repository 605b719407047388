#!/usr/bin/env bash
# Starts the service: builds it, then runs RestService.exe under Mono at the address set in App.config.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build RestService.csproj
cd bin/Debug/net48
exec mono RestService.exe
