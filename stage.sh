#!/usr/bin/env bash
# The project's one command: ./stage.sh test | start | stop
#   test   installs what is missing, builds, starts as start does, runs the tests, stops what it started
#   start  installs what is missing, builds, makes Stage.Api/App_Data/stage.db from Stage.sql when it is
#          absent, starts redis-server, the stand-ins of stubs/ and the site at http://localhost:1001
#          (nginx in front of fastcgi-mono-server4)
#   stop   stops what start started
# Logs and pids go into .run/.
set -euo pipefail
cd "$(dirname "$0")"
ROOT=$(pwd)
RUN="$ROOT/.run"
mkdir -p "$RUN"
export MONO_IOMAP=all

install() {
  local pkgs="mono-complete libmono-microsoft-web-infrastructure1.0-cil mono-fastcgi-server4 nginx-light libgdiplus redis-server sqlite3 fonts-dejavu-core fonts-wqy-microhei"
  local missing=""
  for p in $pkgs; do dpkg -s "$p" >/dev/null 2>&1 || missing="$missing $p"; done
  if [ -n "$missing" ]; then
    echo "installing:$missing"
    apt-get update -q >"$RUN/apt.log" 2>&1
    DEBIAN_FRONTEND=noninteractive apt-get install -y -q $missing >>"$RUN/apt.log" 2>&1 || { tail -20 "$RUN/apt.log"; exit 1; }
  fi
}

build() {
  dotnet build StageApi.slnx -nologo -v q >"$RUN/build.log" 2>&1 || { grep -E "error" "$RUN/build.log" | sort -u | head -40; exit 1; }
}

start_redis() {
  if ! redis-cli -p 6379 ping >/dev/null 2>&1; then
    redis-server --port 6379 --bind 127.0.0.1 --daemonize yes --save "" --appendonly no \
      --pidfile "$RUN/redis.pid" --logfile "$RUN/redis.log"
    for _ in $(seq 50); do redis-cli -p 6379 ping >/dev/null 2>&1 && break; sleep 0.1; done
  fi
}

SITE="$ROOT/Stage.Api"

make_db() {
  [ -f "$SITE/App_Data/stage.db" ] || sqlite3 "$SITE/App_Data/stage.db" < "$SITE/App_Data/Stage.sql"
}

background() { # name command...: runs the command in the background, pid and log in .run/
  local name=$1; shift
  nohup "$@" >"$RUN/$name.log" 2>&1 &
  echo $! >"$RUN/$name.pid"
}

wait_port() {
  for _ in $(seq 300); do (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null && return 0; sleep 0.2; done
  echo "nothing answers on port $1; see $RUN"; return 1
}

start_site() {
  background blogsite python3 "$ROOT/stubs/blogsite.py" 1002
  background mapservice python3 "$ROOT/stubs/mapservice.py" 1003
  mkdir -p "$RUN/tmp" "$RUN/nginx"
  TMPDIR="$RUN/tmp" background fastcgi fastcgi-mono-server4 "/applications=/:$SITE/" /socket=tcp:127.0.0.1:9001
  cat >"$RUN/nginx.conf" <<CONF
daemon off;
pid $RUN/nginx/nginx.pid;
error_log $RUN/nginx/error.log;
events {}
http {
  access_log $RUN/nginx/access.log;
  client_body_temp_path $RUN/nginx/body; fastcgi_temp_path $RUN/nginx/fastcgi; proxy_temp_path $RUN/nginx/proxy;
  uwsgi_temp_path $RUN/nginx/uwsgi; scgi_temp_path $RUN/nginx/scgi;
  server {
    listen 127.0.0.1:1001;
    root $SITE;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_pass 127.0.0.1:9001;
    }
  }
}
CONF
  background nginx nginx -c "$RUN/nginx.conf"
  wait_port 1002; wait_port 1003; wait_port 9001; wait_port 1001
}

start() {
  install; build; make_db; start_redis; start_site
}

stop() {
  for f in "$RUN"/*.pid; do
    [ -f "$f" ] || continue
    kill "$(cat "$f")" 2>/dev/null || true
    rm -f "$f"
  done
}

run_tests() {
  local status=0
  dotnet test tests/Stage.Tests/Stage.Tests.csproj --no-build -nologo 2>&1 | tee "$RUN/test.log" || status=1
  local line
  line=$(grep -Eo "Failed: +[0-9]+, Passed: +[0-9]+" "$RUN/test.log" | tail -1 || true)
  if [ -z "$line" ]; then echo "0 passed, 1 failed"; return 1; fi
  echo "$(echo "$line" | grep -Eo "Passed: +[0-9]+" | grep -Eo "[0-9]+") passed, $(echo "$line" | grep -Eo "Failed: +[0-9]+" | grep -Eo "[0-9]+") failed"
  return $status
}

case "${1:-test}" in
  test)
    stop; start
    status=0; run_tests || status=$?
    stop
    exit $status ;;
  start) stop; start; echo "the site is at http://localhost:1001; logs in $RUN; ./stage.sh stop stops it" ;;
  stop) stop ;;
  *) echo "usage: $0 test|start|stop"; exit 2 ;;
esac
