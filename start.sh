#!/bin/bash
# Serves the site: fastcgi-mono-server4 (Mono's ASP.NET) behind nginx, both on 127.0.0.1.
#
#   ./start.sh [run]   build, start, wait until the site answers, stay in the foreground (Ctrl-C stops)
#   ./start.sh start   the same, but return once the site answers (both keep running)
#   ./start.sh stop    stop what "start" started (same RUN_DIR)
#
# Environment:
#   PORT=8080          nginx port (the site's URL is http://127.0.0.1:$PORT/)
#   FCGI_PORT=9000     fastcgi-mono-server4 port
#   NO_BUILD=1         skip "dotnet build"
#   SITE_DIR           site root (default src/ValbeDex of this repo)
#   RUN_DIR            nginx config, pid files, logs and temp files (default .run/ of this repo)
#   WAIT_SECONDS=300   how long to wait for the first answer
#   VALBEDEX_DB        database file (default src/ValbeDex/App_Data/valbedex.db; created from schema.sql if missing)
#   VALBEDEX_MAILS     folder that receives every mail as an .eml file (default src/ValbeDex/App_Data/Mails)
set -euo pipefail

ROOT="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
PORT="${PORT:-8080}"
FCGI_PORT="${FCGI_PORT:-9000}"
SITE_DIR="$(cd "${SITE_DIR:-$ROOT/src/ValbeDex}" && pwd)"
RUN_DIR="${RUN_DIR:-$ROOT/.run}"
WAIT_SECONDS="${WAIT_SECONDS:-300}"
ACTION="${1:-run}"

stop() {
    for name in nginx fastcgi; do
        local pidfile="$RUN_DIR/$name.pid"
        if [ -f "$pidfile" ]; then
            local pid; pid="$(cat "$pidfile")"
            if kill "$pid" 2>/dev/null; then
                for _ in $(seq 50); do kill -0 "$pid" 2>/dev/null || break; sleep 0.1; done
                kill -9 "$pid" 2>/dev/null || true
            fi
            rm -f "$pidfile"
        fi
    done
}

case "$ACTION" in
    stop) stop; exit 0 ;;
    run|start) ;;
    *) echo "usage: $0 [run|start|stop]" >&2; exit 2 ;;
esac

if [ "${NO_BUILD:-0}" != "1" ]; then
    dotnet build "$SITE_DIR" -nologo -v q
fi

mkdir -p "$RUN_DIR/tmp"
RUN_DIR="$(cd "$RUN_DIR" && pwd)"
stop   # leftovers of an earlier run in the same RUN_DIR
for port in "$PORT" "$FCGI_PORT"; do
    if (echo > "/dev/tcp/127.0.0.1/$port") 2>/dev/null; then
        echo "port $port is already in use" >&2; exit 1
    fi
done

user_line=""
[ "$(id -u)" = 0 ] && user_line="user root;"
cat > "$RUN_DIR/nginx.conf" <<EOF
$user_line
worker_processes 1;
daemon off;
pid $RUN_DIR/nginx.pid;
error_log $RUN_DIR/nginx-error.log;
events { worker_connections 256; }
http {
    access_log $RUN_DIR/nginx-access.log;
    client_body_temp_path $RUN_DIR/tmp/body;
    fastcgi_temp_path $RUN_DIR/tmp/fastcgi;
    proxy_temp_path $RUN_DIR/tmp/proxy;
    scgi_temp_path $RUN_DIR/tmp/scgi;
    uwsgi_temp_path $RUN_DIR/tmp/uwsgi;
    client_max_body_size 20m;
    fastcgi_read_timeout 300s;
    server {
        listen 127.0.0.1:$PORT;
        root $SITE_DIR;
        location / {
            fastcgi_pass 127.0.0.1:$FCGI_PORT;
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
        }
    }
}
EOF

# TMPDIR keeps Mono's compiled views (<user>-temp-aspnet-*) apart for each RUN_DIR.
TMPDIR="$RUN_DIR/tmp" setsid fastcgi-mono-server4 /applications=/:"$SITE_DIR"/ /socket=tcp:127.0.0.1:"$FCGI_PORT" \
    /logfile="$RUN_DIR/fastcgi.log" /loglevels=Standard >"$RUN_DIR/fastcgi.out" 2>&1 </dev/null &
echo $! > "$RUN_DIR/fastcgi.pid"
setsid nginx -p "$RUN_DIR" -c "$RUN_DIR/nginx.conf" -e "$RUN_DIR/nginx-error.log" >"$RUN_DIR/nginx.out" 2>&1 </dev/null &
echo $! > "$RUN_DIR/nginx.pid"

[ "$ACTION" = run ] && trap 'stop; exit 0' INT TERM

url="http://127.0.0.1:$PORT/"
deadline=$((SECONDS + WAIT_SECONDS))
until code="$(curl -s -o /dev/null -w '%{http_code}' --max-time 120 "$url")" && [ "$code" != 000 ] && [ "$code" != 502 ] && [ "$code" != 504 ]; do
    if [ $SECONDS -ge $deadline ] || ! kill -0 "$(cat "$RUN_DIR/fastcgi.pid")" 2>/dev/null || ! kill -0 "$(cat "$RUN_DIR/nginx.pid")" 2>/dev/null; then
        echo "the site did not answer at $url; see $RUN_DIR/*.log, *.out" >&2
        tail -n 20 "$RUN_DIR/fastcgi.out" "$RUN_DIR/nginx-error.log" >&2 || true
        stop; exit 1
    fi
    sleep 0.5
done
echo "ValbeDex answers at $url (HTTP $code)"

if [ "$ACTION" = run ]; then
    echo "Ctrl-C stops it."
    while kill -0 "$(cat "$RUN_DIR/fastcgi.pid" 2>/dev/null)" 2>/dev/null; do sleep 1; done
    stop
fi
