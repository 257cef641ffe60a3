#!/usr/bin/env bash
# Starts every part on 127.0.0.1: the SQL Server stand-in (port SQL_PORT, 14330), the page under
# fastcgi-mono-server4 (FCGI_PORT, 9001) and nginx in front of it (PORT, 8080). DB names the
# database file (default $RUN/vg.db); a missing file is created from src/App_Data/schema.sql.
# RUN (default .run) holds the logs, pid files and the copy of the registry settings.
# Build first: dotnet build adminvg.csproj && dotnet build stubs/sqlserver
set -eu
top=$(cd "$(dirname "$0")/.." && pwd)
export RUN=${RUN:-$top/.run}
run=$RUN
port=${PORT:-8080}; sqlport=${SQL_PORT:-14330}; fcgiport=${FCGI_PORT:-9001}
"$top/run/stop.sh"
mkdir -p "$run/home"
db=${DB:-$run/vg.db}
rm -rf "$run/registry"
cp -r "$top/registry" "$run/registry"
sed -i "s/127.0.0.1,14330/127.0.0.1,$sqlport/" "$run/registry/LocalMachine/software/swyx/visualgroups/values.xml"

setsid dotnet "$top/stubs/sqlserver/bin/SqlServerStandIn.dll" --port "$sqlport" --db "$db" --schema "$top/src/App_Data/schema.sql" > "$run/sqlserver.log" 2>&1 &
echo $! > "$run/sqlserver.pid"

# The page's registry settings (HKLM) come from registry/; HOME keeps HKCU and the
# ProtectedData keys of this run apart.
HOME=$run/home MONO_REGISTRY_PATH=$run/registry MONO_IOMAP=all \
    setsid fastcgi-mono-server4 /applications=/:"$top/src/" /socket=tcp:127.0.0.1:$fcgiport > "$run/fastcgi.log" 2>&1 &
echo $! > "$run/fastcgi.pid"

sed -e "s#@RUN@#$run#g" -e "s#@TOP@#$top#g" -e "s#@PORT@#$port#g" -e "s#@FCGI@#$fcgiport#g" "$top/run/nginx.conf" > "$run/nginx.conf"
nginx -c "$run/nginx.conf" -p "$run"

for i in $(seq 1 120); do
    if curl -sf -o /dev/null http://127.0.0.1:$port/adminvg.aspx; then
        echo "http://127.0.0.1:$port/adminvg.aspx"
        exit 0
    fi
    sleep 1
done
echo "the page did not answer; see $run/*.log" >&2
exit 1
