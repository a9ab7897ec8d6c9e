#!/usr/bin/env bash
# Builds everything, starts the private MariaDB, loads the schema into fresh test databases, starts the
# site on its own test database as start.sh does, and runs the tests.
set -euo pipefail
. "$(dirname "$0")/scripts/common.sh"
cd "$ROOT"
build
started_db=0
sql -e "select 1" >/dev/null 2>&1 || { db_start; started_db=1; }
db_load spaces_test fresh
db_load spaces_web fresh

# The web tests' site: site/ as it ships, but its web.config points at spaces_web and its data folder at .run/testsite/data
WEB_PORT=${SPACES_TEST_WEB_PORT:-8081}; FCGI_PORT=${SPACES_TEST_FCGI_PORT:-9009}
RUN="$ROOT/.run/test"; mkdir -p "$RUN"
TESTSITE="$ROOT/.run/testsite"
rm -rf "$TESTSITE"; mkdir -p "$TESTSITE/data"
for f in "$ROOT"/site/*; do
    case "$(basename "$f")" in web.config|data) ;; *) ln -s "$f" "$TESTSITE/";; esac
done
sed -e "s|database=spaces;|database=spaces_web;|" -e "s|\"site/data/|\".run/testsite/data/|g" \
    "$ROOT/site/web.config" > "$TESTSITE/web.config"
cleanup() { web_stop; [ $started_db = 1 ] && db_stop; return 0; }
trap cleanup EXIT
web_stop
web_start "$TESTSITE"

export SPACES_TEST_CS="server=127.0.0.1;port=$DB_PORT;user id=root;password=;database=spaces_test;charset=utf8mb4;"
export SPACES_TEST_URL="http://127.0.0.1:$WEB_PORT/"
export SPACES_SITE="$ROOT/site"
dotnet test "$ROOT/tests/Spaces.Tests/Spaces.Tests.csproj" --no-build -nologo -v q "$@"
