#!/usr/bin/env bash
# Starts the service: starts PostgreSQL and makes the database when missing (db/setup.sh), builds the service,
# makes its working folder run/, starts the SMS gateway stand-in (stubs/sms-gateway, outbox run/sms-outbox.txt),
# then runs RestService.exe under Mono at the address set in App.config, in India's time as the code assumes
# (TZ for Mono, PGTZ for the database session, so that getdate() agrees).
set -euo pipefail
cd "$(dirname "$0")"
pg_isready -q -h 127.0.0.1 || service postgresql start
db/setup.sh
dotnet build RestService.csproj
./make-workdir.sh run
cd run
python3 ../stubs/sms-gateway/sms_gateway.py 8025 sms-outbox.txt &
trap 'kill $!' EXIT
TZ=Asia/Kolkata PGTZ=Asia/Kolkata mono ../bin/Debug/net48/RestService.exe
