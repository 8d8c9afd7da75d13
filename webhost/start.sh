#!/usr/bin/env bash
# Serves an ASP.NET site folder on http://127.0.0.1:HTTP/ with Debian's fastcgi-mono-server4
# (on 127.0.0.1:FCGI) behind nginx; a copy already running under NAME is stopped first, so the
# site serves the assemblies just built. Logs and pid files go to .web/.
# Usage: webhost/start.sh NAME SITE-FOLDER HTTP-PORT FCGI-PORT
# Stop:  kill $(cat .web/NAME-fastcgi.pid); nginx -c $PWD/.web/NAME-nginx.conf -s stop
set -e
cd "$(dirname "$0")/.."
name=$1 site=$2 http=$3 fcgi=$4
[ -f .web/$name-fastcgi.pid ] && kill "$(cat .web/$name-fastcgi.pid)" 2>/dev/null && sleep 1
[ -f .web/$name-nginx.pid ] && nginx -c "$PWD/.web/$name-nginx.conf" -s stop 2>/dev/null && sleep 1
mkdir -p .web/tmp .web/log
sed "s|@ROOT@|$PWD|g; s|@NAME@|$name|g; s|@SITE@|$site|g; s|@HTTP@|$http|g; s|@FCGI@|$fcgi|g" webhost/nginx.conf > .web/$name-nginx.conf
export LANG=zh_CN.GBK TMPDIR=$PWD/.web/tmp
nohup fastcgi-mono-server4 /applications=/:$PWD/$site /socket=tcp:127.0.0.1:$fcgi > .web/log/$name-fastcgi.log 2>&1 &
echo $! > .web/$name-fastcgi.pid
nginx -c "$PWD/.web/$name-nginx.conf"
for i in $(seq 60); do curl -sf -o /dev/null "http://127.0.0.1:$http/" && break; sleep 1; done
echo "$site on http://127.0.0.1:$http/"
