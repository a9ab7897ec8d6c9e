#!/usr/bin/env bash
# Builds, starts the private MariaDB (loading the schema when the database is new), FastCGI and nginx.
# ./start.sh        start and wait; Ctrl-C stops what it started
# ./start.sh stop   stop what an earlier ./start.sh started
set -euo pipefail
. "$(dirname "$0")/scripts/common.sh"
cd "$ROOT"
if [ "${1:-}" = stop ]; then web_stop; db_stop; echo stopped; exit 0; fi
build
db_start
db_load spaces
web_stop
web_start
[ "$WEB_PORT" = 80 ] && echo "http://127.0.0.1/" || echo "http://127.0.0.1:$WEB_PORT/"
trap 'web_stop; db_stop; echo stopped; exit 0' INT TERM
while kill -0 "$(cat "$RUN/fastcgi.pid" 2>/dev/null)" 2>/dev/null; do sleep 1; done
