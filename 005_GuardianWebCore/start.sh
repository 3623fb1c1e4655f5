#!/usr/bin/env bash
# Starts the guardian site (ASP.NET Core, Kestrel) on http://127.0.0.1:5005 (PORT= to change):
# builds it, creates its database App_Data/guardian.db when absent, and serves it.
set -eu
cd "$(dirname "$0")"
PORT="${PORT:-5005}"
dotnet build GuardianWebCore.csproj -nologo -v q
mkdir -p App_Data wwwroot
if [ ! -f App_Data/guardian.db ]; then
  dotnet run --file sql/create-database.cs -- App_Data/guardian.db ../007_C/sql/schema.sql sql/schema.sql sql/seed.sql
fi
exec dotnet bin/Debug/net10.0/GuardianWebCore.dll --urls "http://127.0.0.1:$PORT"
