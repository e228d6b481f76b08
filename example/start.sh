#!/usr/bin/env bash
# Builds the gadget and serves this example dashboard on 127.0.0.1 (port $PORT, default 8080)
# through nginx and fastcgi-mono-server4, until it is stopped with Ctrl-C.
set -euo pipefail
cd "$(dirname "$0")"
here=$(pwd)
port=${PORT:-8080}
dotnet build ../src/EPiServerXFormSearchGadget.csproj -o bin -nologo -v q
for part in Views Content lang; do ln -sfn ../src/$part $part; done
mkdir -p run
sed "s|@ROOT@|$here|; s|@PORT@|$port|; s|@FASTCGI@|$((port + 1))|" nginx.conf > run/nginx.conf
fastcgi-mono-server4 /applications=/:"$here" /socket=tcp:127.0.0.1:$((port + 1)) > run/fastcgi.log 2>&1 &
trap 'kill $! 2>/dev/null; nginx -p "$here/run/" -c "$here/run/nginx.conf" -s stop' EXIT
nginx -p "$here/run/" -c "$here/run/nginx.conf"
echo "The example dashboard: http://127.0.0.1:$port/"
wait
