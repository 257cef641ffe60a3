#!/usr/bin/env bash
# Builds every part, starts them on a new database and runs the browser tests.
set -eu
top=$(cd "$(dirname "$0")/.." && pwd)
cd "$top"
dotnet build -nologo -v q adminvg.csproj
dotnet build -nologo -v q stubs/sqlserver/SqlServerStandIn.csproj
dotnet build -nologo -v q src/resgen/resgen.csproj
rm -f .run/test.db
DB=$top/.run/test.db run/start.sh
status=0
node --test --test-concurrency=1 tests/ || status=$?
run/stop.sh
exit $status
