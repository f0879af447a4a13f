#!/usr/bin/env bash
# The project's one command: ./stage.sh test | start | stop
#   test   installs what is missing, builds, starts redis-server, runs the tests, stops what it started
#   start  installs what is missing, builds and starts redis-server (the site comes with the next issues)
#   stop   stops what start started
# Logs and pids go into .run/.
set -euo pipefail
cd "$(dirname "$0")"
ROOT=$(pwd)
RUN="$ROOT/.run"
mkdir -p "$RUN"
export MONO_IOMAP=all

install() {
  local pkgs="mono-complete mono-fastcgi-server4 nginx-light libgdiplus redis-server sqlite3 fonts-dejavu-core fonts-wqy-microhei"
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
    install; build; start_redis
    status=0; run_tests || status=$?
    stop
    exit $status ;;
  start) install; build; start_redis; echo "redis-server is running; logs in $RUN" ;;
  stop) stop ;;
  *) echo "usage: $0 test|start|stop"; exit 2 ;;
esac
