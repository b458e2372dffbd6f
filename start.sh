#!/bin/bash
# Builds the site and serves it on http://localhost:57108/ (fastcgi-mono-server4 behind nginx) until stopped.
cd "$(dirname "$0")"
dotnet build src || exit 1
[ -f src/App_Data/news.db ] || sqlite3 src/App_Data/news.db < src/App_Data/schema.sql
mkdir -p /tmp/ead_news
fastcgi-mono-server4 /applications=/:$PWD/src /socket=tcp:127.0.0.1:9000 & fcgi=$!
nginx -p /tmp/ead_news -e stderr -c $PWD/nginx.conf & web=$!
trap 'kill $fcgi $web' EXIT
wait
