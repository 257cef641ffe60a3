#!/usr/bin/env bash
# Builds every part, starts them on a new database and runs the browser tests.
set -eu
top=$(cd "$(dirname "$0")/.." && pwd)
cd "$top"
dotnet build -nologo -v q adminvg.csproj
dotnet build -nologo -v q stubs/sqlserver/SqlServerStandIn.csproj
dotnet build -nologo -v q src/resgen/resgen.csproj
export RUN=${RUN:-$top/.run} PORT=${PORT:-8080}
export DB=$RUN/test.db
rm -f "$DB"
run/start.sh
status=0
node --test --test-concurrency=1 ${TESTS:-tests/} || status=$?
run/stop.sh
exit $status
