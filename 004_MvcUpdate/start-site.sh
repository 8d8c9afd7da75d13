#!/usr/bin/env bash
# Starts the MvcUpdate site on http://127.0.0.1:8090/ (webhost/start.sh) with what it needs:
# MariaDB (the SQL Server stand-in), the outside sign-in stand-in on 127.0.0.1:8091 and WeChat's
# stand-in on 127.0.0.1:8092. Build it first.
# Stop: kill $(cat .web/signin.pid) $(cat .web/wechat.pid); and the site as webhost/start.sh says
set -e
cd "$(dirname "$0")/.."
bash stubs/SqlClient/mariadb.sh
mkdir -p .web/log
for standin in signin:SignIn:8091 wechat:WeChat:8092; do
  IFS=: read -r name project port <<< "$standin"
  [ -f .web/$name.pid ] && kill "$(cat .web/$name.pid)" 2>/dev/null || true
  nohup mono stubs/$project/bin/Debug/net48/$project.exe $port > .web/log/$name.log 2>&1 &
  echo $! > .web/$name.pid
done
bash webhost/start.sh mvcupdate 004_MvcUpdate 8090 9000
