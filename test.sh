#!/usr/bin/env bash
# Builds everything, starts the private MariaDB, loads the schema into fresh test databases, starts the
# site on its own test database as start.sh does, and runs the tests.
set -euo pipefail
. "$(dirname "$0")/scripts/common.sh"
cd "$ROOT"
build
started_db=0
sql -e "select 1" >/dev/null 2>&1 || { db_start; started_db=1; }
# SPACES_TEST_NAME (default "spaces") names the test databases <name>_test and <name>_web and the test site's folder
NAME=${SPACES_TEST_NAME:-spaces}
db_load ${NAME}_test fresh
db_load ${NAME}_web fresh
# register.aspx asks for the verify code while SiteSettings.EnableVerifyCode is on (the default); the web
# tests cannot read the image, so their site's settings row is a serialized Hashtable {EnableVerifyCode: false}
sql ${NAME}_web -e "CALL spaces_SiteSettings_Save(0, 0x0001000000FFFFFFFF010000000000000004010000001C53797374656D2E436F6C6C656374696F6E732E486173687461626C65070000000A4C6F6164466163746F720756657273696F6E08436F6D70617265721048617368436F646550726F7669646572084861736853697A65044B6579730656616C756573000003030005050B081C53797374656D2E436F6C6C656374696F6E732E49436F6D70617265722453797374656D2E436F6C6C656374696F6E732E4948617368436F646550726F766964657208EC51383F010000000A0A0300000009020000000903000000100200000001000000060400000010456E61626C65566572696679436F64651003000000010000000801000B)"

# The web tests' site: site/ as it ships, but its web.config points at spaces_web, its data folder at
# .run/testsite-<name>/data, and its cache factor is 1 (the shortest cache times the config allows)
WEB_PORT=${SPACES_TEST_WEB_PORT:-8081}; FCGI_PORT=${SPACES_TEST_FCGI_PORT:-9009}
RUN="$ROOT/.run/test-$NAME"; mkdir -p "$RUN"
TESTSITE="$ROOT/.run/testsite-$NAME"
rm -rf "$TESTSITE"; mkdir -p "$TESTSITE/data"
for f in "$ROOT"/site/*; do
    case "$(basename "$f")" in
        web.config|data) ;;
        SystemFiles) cp -r "$f" "$TESTSITE/";;   # the admin pages write modules.config
        *) ln -sfn "$f" "$TESTSITE/$(basename "$f")";;
    esac
done
sed -e "s|port=3307;\(.*\)database=spaces;|port=$DB_PORT;\1database=${NAME}_web;|" -e "s|\"site/data/|\".run/testsite-$NAME/data/|g" \
    -e "s|cacheFactor=\"[0-9]*\"|cacheFactor=\"1\"|" \
    "$ROOT/site/web.config" > "$TESTSITE/web.config"
# SPACES_KEEP_SITE=1 leaves the test site (and the database) running after the tests, to look at it
cleanup() { [ -n "${SPACES_KEEP_SITE:-}" ] && return 0; web_stop; [ $started_db = 1 ] && db_stop; return 0; }
trap cleanup EXIT
web_stop
web_start "$TESTSITE"

export SPACES_TEST_CS="server=127.0.0.1;port=$DB_PORT;user id=root;password=;database=${NAME}_test;charset=utf8mb4;"
export SPACES_TEST_URL="http://127.0.0.1:$WEB_PORT/"
export SPACES_SITE="$ROOT/site" SPACES_TEST_SITE="$TESTSITE"
set +e
dotnet test "$ROOT/tests/Spaces.Tests/Spaces.Tests.csproj" --no-build -nologo -v q "$@" | tee "$RUN/dotnet-test.log"
rc=${PIPESTATUS[0]}
# the summary as a plain closing line
sed -n 's/.*Failed: *\([0-9]*\), Passed: *\([0-9]*\), Skipped: *\([0-9]*\).*/\2 passed, \1 failed, \3 skipped/p' "$RUN/dotnet-test.log"
exit $rc
