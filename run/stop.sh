#!/usr/bin/env bash
# Stops what start.sh started.
run=${RUN:-$(cd "$(dirname "$0")/.." && pwd)/.run}
[ -f "$run/nginx.pid" ] && nginx -c "$run/nginx.conf" -p "$run" -s stop 2>/dev/null
for p in fastcgi sqlserver; do
    [ -f "$run/$p.pid" ] && kill -- -"$(cat "$run/$p.pid")" 2>/dev/null
    rm -f "$run/$p.pid"
done
sleep 1
exit 0
