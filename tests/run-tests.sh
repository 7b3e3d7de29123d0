#!/usr/bin/env bash
# Runs inside the private namespaces that ./run.sh test makes: maps the stand-ins' host names
# to loopback, starts the stand-ins of stubs/, runs the NUnit assemblies, stops the stand-ins.
set -uo pipefail
ROOT=$(cd "$(dirname "$0")/.." && pwd)
RUN=$ROOT/.run
rm -rf "$RUN" && mkdir -p "$RUN"
ip link set lo up
{ cat /etc/hosts; echo "127.0.0.1 mail.sender.example iisadmin.host.example"; } > "$RUN/hosts"
mount --bind "$RUN/hosts" /etc/hosts

STANDINS="mono $ROOT/stubs/StandIns/bin/Release/net48/StandIns.exe"
export SMTP_MAILDIR=$RUN/mail
$STANDINS smtp 25 sys@sender.example '<smtp-password>' "$SMTP_MAILDIR" > "$RUN/smtp.log" 2>&1 &
$STANDINS hostadmin http://*:80/host/ pass > "$RUN/hostadmin.log" 2>&1 &
for port in 25 80; do
  for i in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null && break; sleep 0.2; done
done

# the site, on a fresh database
rm -rf "$ROOT/web/logs" "$ROOT/web/comdata/1000"
rm -f "$ROOT/web/App_Data/sitebuilder.db"
"$ROOT/run.sh" start
export SITE_URL=http://localhost:8080/ SITE_DB=$ROOT/web/App_Data/sitebuilder.db BIZ91_DATA=$ROOT/.run/site/biz91.xml \
  SMS_RECORDS=$ROOT/.run/site/sms-records.txt

NUNIT=$(dotnet nuget locals global-packages --list | sed 's/^[^:]*: *//')nunit.consolerunner/3.16.3/tools/nunit3-console.exe
export MONO_IOMAP=all DBMAP_EXAMPLE=$ROOT/examples/DbmapExample/bin/Release/net48/DbmapExample.exe
mono "$NUNIT" --noheader --agents=1 --work="$RUN" \
  "$ROOT/tests/Velleto.Util.Tests/bin/Release/net48/Velleto.Util.Tests.dll" \
  "$ROOT/tests/SiteBuilder.Tests/bin/Release/net48/SiteBuilder.Tests.dll" \
  "$ROOT/tests/Site.Tests/bin/Release/net48/Site.Tests.dll" | tee "$RUN/nunit.log"
rc=${PIPESTATUS[0]}
"$ROOT/run.sh" stop
kill $(jobs -p) 2>/dev/null
sed -n 's/.*Test Count: \([0-9]*\), Passed: \([0-9]*\), Failed: \([0-9]*\).*/\2 passed, \3 failed/p' "$RUN/nunit.log" | tail -1
exit $rc
