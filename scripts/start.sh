#!/bin/bash
# Starts the API: Debian's fastcgi-mono-server4 behind Debian's nginx on 127.0.0.1, with MariaDB,
# Redis and the local stand-ins. Prints the API's URL. `scripts/start.sh stop` stops the API.
cd "$(dirname "$0")/.."
ROOT=$(pwd)
APP=$ROOT/Luck.Garvetra.API
PORT=${LUCK_PORT:-8080}
FCGI=${LUCK_FCGI_PORT:-9000}
RUN=$ROOT/run
mkdir -p "$RUN"
stop() {
  [ -f "$RUN/nginx.pid" ] && kill "$(cat "$RUN/nginx.pid")" 2>/dev/null
  [ -f "$RUN/fastcgi.pid" ] && kill "$(cat "$RUN/fastcgi.pid")" 2>/dev/null
  rm -f "$RUN/nginx.pid" "$RUN/fastcgi.pid"
}
if [ "$1" = "stop" ]; then stop; exit 0; fi
bash scripts/setup.sh || exit 1
if [ "$1" != "--no-build" ]; then
  dotnet build Luck.sln -nologo -v:q -clp:NoSummary || exit 1
fi
[ -f scripts/stubs.sh ] && bash scripts/stubs.sh start
stop
export MONO_IOMAP=all
nohup fastcgi-mono-server4 /applications=/:"$APP"/ /socket=tcp:127.0.0.1:$FCGI > "$RUN/fastcgi.log" 2>&1 &
echo $! > "$RUN/fastcgi.pid"
cat > "$RUN/nginx.conf" <<CONF
daemon on;
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events {}
http {
  access_log $RUN/nginx-access.log;
  client_body_temp_path $RUN/nginx-body;
  fastcgi_temp_path $RUN/nginx-fastcgi;
  client_max_body_size 20m;
  server {
    listen 127.0.0.1:$PORT;
    # the token travels in the luck_api_token header: nginx drops names with underscores unless told
    underscores_in_headers on;
    root $APP;
    location / {
      fastcgi_pass 127.0.0.1:$FCGI;
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_read_timeout 300;
    }
  }
}
CONF
nginx -c "$RUN/nginx.conf" -p "$RUN" || exit 1
# The first request compiles nothing but loads every assembly: wait until the application answers.
for i in $(seq 1 120); do
  code=$(curl -s -o /dev/null -w '%{http_code}' -X POST "http://127.0.0.1:$PORT/api/GeneralInterface/ApiTest" -H 'Content-Type: application/json' -d '{}')
  [ "$code" != "000" ] && [ "$code" != "502" ] && break
  sleep 1
done
echo "API: http://127.0.0.1:$PORT/api/"
