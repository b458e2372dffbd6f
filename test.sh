#!/bin/bash
# Builds the site and the tests, starts the site on a fresh database, runs the tests, stops the site.
cd "$(dirname "$0")"
dotnet build tests || exit 1
rm -f src/App_Data/news.db
./start.sh & site=$!
for port in 9000 57108; do
    until (: </dev/tcp/127.0.0.1/$port) 2>/dev/null; do kill -0 $site || exit 1; sleep 1; done
done
mono ${NUGET_PACKAGES:-~/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe tests/bin/ead_news.Tests.dll -noshadow -parallel none
result=$?
kill $site
exit $result
