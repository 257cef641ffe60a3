#!/usr/bin/env bash
# Starts every part on 127.0.0.1: the SQL Server stand-in (port 14330), the page under
# fastcgi-mono-server4 (port 9001) and nginx in front of it (port 8080). DB names the database
# file (default .run/vg.db); a missing file is created from src/App_Data/schema.sql.
# Build first: dotnet build adminvg.csproj && dotnet build stubs/sqlserver
set -eu
top=$(cd "$(dirname "$0")/.." && pwd)
run=$top/.run
"$top/run/stop.sh"
mkdir -p "$run/home"
db=${DB:-$run/vg.db}

setsid dotnet "$top/stubs/sqlserver/bin/SqlServerStandIn.dll" --port 14330 --db "$db" --schema "$top/src/App_Data/schema.sql" > "$run/sqlserver.log" 2>&1 &
echo $! > "$run/sqlserver.pid"

# The page's registry settings (HKLM) come from registry/; HOME keeps HKCU and the
# ProtectedData keys of this run apart.
HOME=$run/home MONO_REGISTRY_PATH=$top/registry MONO_IOMAP=all \
    setsid fastcgi-mono-server4 /applications=/:"$top/src/" /socket=tcp:127.0.0.1:9001 > "$run/fastcgi.log" 2>&1 &
echo $! > "$run/fastcgi.pid"

sed -e "s#@RUN@#$run#g" -e "s#@TOP@#$top#g" "$top/run/nginx.conf" > "$run/nginx.conf"
nginx -c "$run/nginx.conf" -p "$run"

for i in $(seq 1 120); do
    if curl -sf -o /dev/null http://127.0.0.1:8080/adminvg.aspx; then
        echo "http://127.0.0.1:8080/adminvg.aspx"
        exit 0
    fi
    sleep 1
done
echo "the page did not answer; see $run/*.log" >&2
exit 1
