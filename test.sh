#!/usr/bin/env bash
# Builds everything, starts the private MariaDB, loads the schema into a fresh test database and runs the tests.
set -euo pipefail
. "$(dirname "$0")/scripts/common.sh"
cd "$ROOT"
build
started_db=0
sql -e "select 1" >/dev/null 2>&1 || { db_start; started_db=1; }
cleanup() { [ $started_db = 1 ] && db_stop; return 0; }
trap cleanup EXIT
db_load spaces_test fresh
export SPACES_TEST_CS="server=127.0.0.1;port=$DB_PORT;user id=root;password=;database=spaces_test;charset=utf8mb4;"
export SPACES_SITE="$ROOT/site"
dotnet test "$ROOT/tests/Spaces.Tests/Spaces.Tests.csproj" --no-build -nologo -v q "$@"
