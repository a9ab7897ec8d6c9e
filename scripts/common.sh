# Shared by test.sh and start.sh: build, the private MariaDB instance, the site's assemblies.
ROOT=$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)
RUN="$ROOT/.run"                 # pids, logs, generated nginx config (git-ignored)
DB_DIR="$ROOT/.db"               # the private MariaDB's data (git-ignored)
DB_SOCK="$DB_DIR/mysqld.sock"
DB_PORT=${SPACES_DB_PORT:-3307}
WEB_PORT=${SPACES_WEB_PORT:-80}      # the code builds absolute addresses from the bare request host (no port)
FCGI_PORT=${SPACES_FCGI_PORT:-9008}
export MONO_IOMAP=all            # the code joins paths with backslashes (Mono 6.8 maps them when a file is opened only)
mkdir -p "$RUN"

build() {
    flock /tmp/spaces-build.lock dotnet build "$ROOT/Spaces.sln" -nologo -v q -clp:ErrorsOnly "$@"
    mkdir -p "$ROOT/site/bin" "$ROOT/site/plugs"
    for p in 003_LanguagePack 008_Spaces 007_SpacesData 001_SpacesControls stubs; do
        [ -d "$ROOT/$p/bin/Debug" ] && cp -u "$ROOT/$p/bin/Debug/"*.dll "$ROOT/site/bin/" 2>/dev/null
    done
    # BlogCalendar is a plug-in: UserPlug loads it from plugs/, not from bin/
    [ -f "$ROOT/005_BlogCalendar/bin/Debug/BlogCalendar.dll" ] && cp -u "$ROOT/005_BlogCalendar/bin/Debug/BlogCalendar.dll" "$ROOT/site/plugs/"
    rm -f "$ROOT/site/bin/BlogCalendar.dll"
    return 0
}

sql() { mariadb --no-defaults --socket="$DB_SOCK" -uroot "$@"; }

db_start() {
    if [ ! -d "$DB_DIR/data/mysql" ]; then
        mkdir -p "$DB_DIR/data"
        mariadb-install-db --no-defaults --datadir="$DB_DIR/data" --user=root \
            --auth-root-authentication-method=normal >"$DB_DIR/install.log" 2>&1
    fi
    if ! sql -e "select 1" >/dev/null 2>&1; then
        mariadbd --no-defaults --datadir="$DB_DIR/data" --socket="$DB_SOCK" --port="$DB_PORT" \
            --bind-address=127.0.0.1 --user=root --pid-file="$DB_DIR/mysqld.pid" \
            --log-error="$DB_DIR/mysqld.err" --lower_case_table_names=1 \
            --character-set-server=utf8mb4 --collation-server=utf8mb4_general_ci \
            --sql-mode=NO_ENGINE_SUBSTITUTION --skip-name-resolve=0 >/dev/null 2>&1 &
        for i in $(seq 1 60); do sql -e "select 1" >/dev/null 2>&1 && break; sleep 0.5; done
        sql -e "select 1" >/dev/null || { cat "$DB_DIR/mysqld.err"; return 1; }
    fi
}

db_stop() {
    if [ -f "$DB_DIR/mysqld.pid" ]; then kill "$(cat "$DB_DIR/mysqld.pid")" 2>/dev/null || true; fi
    for i in $(seq 1 40); do [ -S "$DB_SOCK" ] || break; sleep 0.25; done
    return 0
}

# db_load NAME [fresh]: creates database NAME and loads the schema into it when it is new (or always with "fresh")
db_load() {
    local name=$1
    [ "${2:-}" = fresh ] && sql -e "DROP DATABASE IF EXISTS \`$name\`"
    if ! sql -e "use \`$name\`" 2>/dev/null; then
        sql -e "CREATE DATABASE \`$name\` CHARACTER SET utf8mb4"
        [ -f "$ROOT/site/spaces.sql" ] && sql "$name" < "$ROOT/site/spaces.sql"
    fi
    return 0
}

# web_start [SITE_DIR]: fastcgi-mono-server4 for the web root, nginx in front of it on 127.0.0.1:$WEB_PORT
web_start() {
    local site=${1:-$ROOT/site}
    sed -e "s|@RUN@|$RUN|g" -e "s|@WEB_PORT@|$WEB_PORT|g" -e "s|@FCGI_PORT@|$FCGI_PORT|g" \
        -e "s|@SITE@|$site|g" "$ROOT/conf/nginx.conf" > "$RUN/nginx.conf"
    mkdir -p "$site/data"
    setsid fastcgi-mono-server4 --applications=/:"$site" --socket=tcp:127.0.0.1:$FCGI_PORT \
        --loglevels=Standard --logfile="$RUN/fastcgi.log" >"$RUN/fastcgi.out" 2>&1 &
    echo $! > "$RUN/fastcgi.pid"
    nginx -c "$RUN/nginx.conf" -p "$RUN/"
    for i in $(seq 1 120); do
        case $(curl -s -o /dev/null -m 60 -w "%{http_code}" "http://127.0.0.1:$WEB_PORT/") in 000|502) sleep 0.5;; *) break;; esac
    done
}

web_stop() {
    if [ -f "$RUN/nginx.pid" ]; then kill "$(cat "$RUN/nginx.pid")" 2>/dev/null || true; fi
    if [ -f "$RUN/fastcgi.pid" ]; then
        local pid; pid=$(cat "$RUN/fastcgi.pid")
        kill -- -"$pid" 2>/dev/null || kill "$pid" 2>/dev/null || true
        for i in $(seq 1 40); do kill -0 "$pid" 2>/dev/null || break; sleep 0.25; done   # let go of its port
    fi
    rm -f "$RUN/nginx.pid" "$RUN/fastcgi.pid"
    return 0
}
