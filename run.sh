#!/usr/bin/env bash
# SiteBuilder: ./run.sh install | build | test
#   install  Debian packages (only those missing) and the NuGet restore
#   build    install, then the whole solution (SiteBuilder.slnx)
#   test     build, then run every NUnit test under Mono
#   start    create the database if absent, start the site (nginx + Mono FastCGI) and the stand-ins
#   stop     stop what start started
#   example  run the Velleto.Util example (examples/DbmapExample) on a fresh database
set -euo pipefail
cd "$(dirname "$0")"
ROOT=$PWD
DEBS="curl mono-complete mono-fastcgi-server4 nginx-light unixodbc libsqliteodbc libopencc1.1 sqlite3 iproute2 util-linux"

install() {
  local missing=""
  for p in $DEBS; do dpkg -s "$p" >/dev/null 2>&1 || missing="$missing $p"; done
  if [ -n "$missing" ]; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $missing >/dev/null
  fi
  dotnet restore SiteBuilder.slnx -v q
}

build() {
  install
  dotnet build SiteBuilder.slnx -c Release --no-restore -v q -nologo
}

test() {
  build
  # the tests' outside servers answer on loopback under their own host names: a private
  # network and mount namespace with its own hosts file, the machine's stays as it is
  unshare --mount --net bash tests/run-tests.sh
}

PORT=${PORT:-8080}
RUN=$ROOT/.run/site

start() {
  mkdir -p "$RUN" web/App_Data
  if [ ! -f web/App_Data/sitebuilder.db ]; then
    sqlite3 web/App_Data/sitebuilder.db < db/schema.sql
    sqlite3 web/App_Data/sitebuilder.db < db/seed.sql
  fi
  # stand-ins for the outside servers the site calls (README)
  nohup mono stubs/StandIns/bin/Release/net48/StandIns.exe biz91 http://127.0.0.1:8091/ "$RUN/biz91.xml" \
    > "$RUN/biz91.log" 2>&1 & echo $! > "$RUN/biz91.pid"
  nohup mono stubs/StandIns/bin/Release/net48/StandIns.exe sms 8092 "$RUN/sms-records.txt" sitebuilder:sms-pass:100 \
    > "$RUN/sms.log" 2>&1 & echo $! > "$RUN/sms.pid"
  sed -e "s#@PORT@#$PORT#g" -e "s#@ROOT@#$ROOT#g" -e "s#@RUN@#$RUN#g" conf/nginx.conf > "$RUN/nginx.conf"
  # the SMS gateway's URL is fixed in Sms.cs: the site reaches its stand-in as its HTTP proxy
  http_proxy=http://127.0.0.1:8092/ no_proxy=localhost,127.0.0.1 \
  MONO_IOMAP=all MONO_MANAGED_WATCHER=disabled nohup fastcgi-mono-server4 /applications=/:"$ROOT/web" /socket=tcp:127.0.0.1:9000 \
    > "$RUN/mono.log" 2>&1 & echo $! > "$RUN/mono.pid"
  nginx -c "$RUN/nginx.conf"
  for port in 8091 8092; do
    for i in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null && break; sleep 0.2; done
  done
  for i in $(seq 150); do
    [ "$(curl -s -o /dev/null -w "%{http_code}" "http://localhost:$PORT/admin/login.aspx")" = 200 ] && break; sleep 1
  done
  echo "SiteBuilder: http://localhost:$PORT/   admin: http://localhost:$PORT/admin/login.aspx (admin / sitebuilder)"
}

stop() {
  for p in nginx mono biz91 sms; do
    [ -f "$RUN/$p.pid" ] && { kill "$(cat "$RUN/$p.pid")" 2>/dev/null || true; }
  done
  rm -f "$RUN"/*.pid
}

example() {
  mkdir -p .run/example && cd .run/example
  mono "$ROOT/examples/DbmapExample/bin/Release/net48/DbmapExample.exe"
}

"${1:-test}"
