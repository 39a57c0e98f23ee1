#!/usr/bin/env bash
# Starts the messaging API stand-in on http://127.0.0.1:5090 and the portal on http://127.0.0.1:5000,
# both on the database file garremex.db at the root.
set -euo pipefail
cd "$(dirname "$0")"
(cd src && npm install --no-audit --no-fund)
database="Data Source=$PWD/garremex.db"
dotnet build GarreMex.slnx
dotnet run --no-build --project stubs/MessagingApi -- --urls http://127.0.0.1:5090 --ConnectionStrings:Default="$database" &
trap 'kill $!' EXIT
dotnet run --no-build --project src -- --environment Development --urls http://127.0.0.1:5000 --MessagingApi http://127.0.0.1:5090 --ConnectionStrings:Default="$database"
