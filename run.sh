#!/usr/bin/env bash
# SiteBuilder: ./run.sh install | build | test
#   install  Debian packages (only those missing) and the NuGet restore
#   build    the whole solution (SiteBuilder.slnx)
#   test     install, build, then run every NUnit test under Mono
set -euo pipefail
cd "$(dirname "$0")"
ROOT=$PWD
DEBS="mono-complete mono-fastcgi-server4 nginx-light unixodbc libsqliteodbc libopencc1.1 sqlite3 iproute2 util-linux"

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
  dotnet build SiteBuilder.slnx -c Release --no-restore -v q -nologo
}

test() {
  install
  build
  # the tests' outside servers answer on loopback under their own host names: a private
  # network and mount namespace with its own hosts file, the machine's stays as it is
  unshare --mount --net bash tests/run-tests.sh
}

"${1:-test}"
