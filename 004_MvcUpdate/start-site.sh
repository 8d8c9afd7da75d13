#!/usr/bin/env bash
# Starts the MvcUpdate site on http://127.0.0.1:8090/ : MariaDB (the SQL Server stand-in),
# Debian's fastcgi-mono-server4 on 127.0.0.1:9000 and nginx in front of it. Build it first.
# Stop: kill $(cat .web/fastcgi.pid) $(cat .web/signin.pid) $(cat .web/wechat.pid); nginx -c $PWD/.web/nginx.conf -s stop
set -e
cd "$(dirname "$0")/.."
bash stubs/SqlClient/mariadb.sh
# a running copy is stopped first, so the site serves the assemblies just built
[ -f .web/fastcgi.pid ] && kill "$(cat .web/fastcgi.pid)" 2>/dev/null && sleep 1
[ -f .web/nginx.pid ] && nginx -c "$PWD/.web/nginx.conf" -s stop 2>/dev/null && sleep 1
mkdir -p .web/tmp .web/log
sed "s|@ROOT@|$PWD|g" 004_MvcUpdate/nginx.conf > .web/nginx.conf
export LANG=zh_CN.GBK TMPDIR=$PWD/.web/tmp
nohup fastcgi-mono-server4 /applications=/:$PWD/004_MvcUpdate /socket=tcp:127.0.0.1:9000 > .web/log/fastcgi.log 2>&1 &
echo $! > .web/fastcgi.pid
nginx -c $PWD/.web/nginx.conf
# the outside sign-in service's stand-in, on 127.0.0.1:8091
[ -f .web/signin.pid ] && kill "$(cat .web/signin.pid)" 2>/dev/null
nohup mono stubs/SignIn/bin/Debug/net48/SignIn.exe 8091 > .web/log/signin.log 2>&1 &
echo $! > .web/signin.pid
# WeChat's API and the task portal's stand-in, on 127.0.0.1:8092
[ -f .web/wechat.pid ] && kill "$(cat .web/wechat.pid)" 2>/dev/null
nohup mono stubs/WeChat/bin/Debug/net48/WeChat.exe 8092 > .web/log/wechat.log 2>&1 &
echo $! > .web/wechat.pid
for i in $(seq 60); do curl -sf -o /dev/null http://127.0.0.1:8090/ && break; sleep 1; done
echo "MvcUpdate on http://127.0.0.1:8090/"
