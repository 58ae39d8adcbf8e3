#!/bin/bash
# Starts (start) or stops (stop) the local stand-ins for the outside servers the API calls
# (stubs/LocalServers, built with the solution), on 127.0.0.1:${LUCK_STUBS_PORT:-18080}.
# The first start makes a local CA and a certificate for the outside hosts, and adds the CA to
# the system's and Mono's trust stores (update-ca-certificates runs Mono's cert-sync), so that the
# API's HTTPS calls through the proxy named in Web.config are answered here.
# What the stand-ins are sent is kept under ${LUCK_STUBS_DIR:-/tmp/luck-stubs}/<service>/.
cd "$(dirname "$0")/.."
port=${LUCK_STUBS_PORT:-18080}
state=${LUCK_STUBS_STATE:-/var/lib/luck-stubs}
data=${LUCK_STUBS_DIR:-/tmp/luck-stubs}
exe=stubs/LocalServers/bin/LocalServers.exe
pidfile=$state/LocalServers-$port.pid

hosts="api.weixin.qq.com file.api.weixin.qq.com qyapi.weixin.qq.com api.mch.weixin.qq.com open.weixin.qq.com
 api.feieyun.cn open.xpyun.net iot-device.trenditiot.com openapi.sunmi.com speaker.17laimai.cn openapi.tuyacn.com
 openapi.alipay.com bjapi.push.jiguang.cn api.jpush.cn oapi.dingtalk.com eco.taobao.com apis.map.qq.com
 oss-cn-hangzhou.aliyuncs.com *.oss-cn-hangzhou.aliyuncs.com *.aliyuncs.com *.weixin.qq.com images.template-store.example download.example
 wuliu.market.alicloudapi.com barcode14.market.alicloudapi.com localhost"

ping() { { exec 3<>/dev/tcp/127.0.0.1/$port; } 2>/dev/null || return 1
  printf 'GET /_stubs/ping HTTP/1.0\r\nHost: 127.0.0.1\r\n\r\n' >&3; grep -q pong <&3 2>/dev/null; local r=$?; exec 3>&-; return $r; }

certs() {
  mkdir -p "$state"
  if [ ! -f "$state/ca.crt" ]; then
    openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=Luck local stand-ins CA" \
      -addext "basicConstraints=critical,CA:TRUE" -addext "keyUsage=critical,keyCertSign,cRLSign" \
      -keyout "$state/ca.key" -out "$state/ca.crt" 2>/dev/null || return 1
    rm -f "$state/server.pfx"
  fi
  [ "$(cat "$state/server.hosts" 2>/dev/null)" != "$hosts" ] && rm -f "$state/server.pfx"
  if [ ! -f "$state/server.pfx" ]; then
    san=$(for h in $hosts; do printf 'DNS:%s,' "$h"; done)IP:127.0.0.1
    openssl req -newkey rsa:2048 -nodes -subj "/CN=api.weixin.qq.com" -keyout "$state/server.key" -out "$state/server.csr" 2>/dev/null || return 1
    printf 'subjectAltName=%s\nbasicConstraints=CA:FALSE\nkeyUsage=digitalSignature,keyEncipherment\nextendedKeyUsage=serverAuth\n' "$san" > "$state/server.ext"
    openssl x509 -req -in "$state/server.csr" -CA "$state/ca.crt" -CAkey "$state/ca.key" -CAcreateserial -days 3650 \
      -extfile "$state/server.ext" -out "$state/server.crt" 2>/dev/null || return 1
    # Mono reads PKCS#12 with the classic SHA1/3DES protection, not OpenSSL 3's default.
    openssl pkcs12 -export -passout pass: -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1 \
      -inkey "$state/server.key" -in "$state/server.crt" -out "$state/server.pfx" || return 1
    echo "$hosts" > "$state/server.hosts"
  fi
  if ! cmp -s "$state/ca.crt" /usr/local/share/ca-certificates/luck-stubs-ca.crt; then
    cp "$state/ca.crt" /usr/local/share/ca-certificates/luck-stubs-ca.crt
    update-ca-certificates >/dev/null 2>&1
    # Mono's store, in case the ca-certificates-mono hook did not run.
    command -v cert-sync >/dev/null && cert-sync --quiet /etc/ssl/certs/ca-certificates.crt >/dev/null 2>&1
  fi
  return 0
}

start() {
  # What the stand-ins ship to serve (stubs/LocalServers/data: the cashier update feed in the OSS bucket), unless there.
  mkdir -p "$data" && cp -rn stubs/LocalServers/data/. "$data/"
  # Running already: from this checkout and this build, or from another checkout (its instance is
  # shared); a stale build of this checkout is restarted.
  if [ -f "$pidfile" ] && kill -0 "$(cat "$pidfile")" 2>/dev/null && ping; then
    [ "$(cat "$state/LocalServers-$port.from" 2>/dev/null)" != "$(pwd)" ] && return 0
    [ ! "$exe" -nt "$pidfile" ] && return 0
  fi
  stop
  [ -f "$exe" ] || { echo "stubs.sh: $exe is missing: build Luck.sln first" >&2; return 1; }
  certs || { echo "stubs.sh: could not make the certificates" >&2; return 1; }
  MONO_IOMAP=all nohup mono "$exe" "$port" "$state/server.pfx" Luck.Garvetra.API/Web.config >> "$data/LocalServers.log" 2>&1 9>&- &
  echo $! > "$pidfile"
  pwd > "$state/LocalServers-$port.from"
  for i in $(seq 1 60); do ping && return 0; sleep 0.5; done
  echo "stubs.sh: the stand-ins did not start (see $data/LocalServers.log)" >&2
  return 1
}

stop() {
  if [ -f "$pidfile" ]; then
    local pid; pid=$(cat "$pidfile")
    kill "$pid" 2>/dev/null
    for i in $(seq 1 50); do kill -0 "$pid" 2>/dev/null || break; sleep 0.1; done
    rm -f "$pidfile"
  fi
  return 0
}

mkdir -p "$state"
# One start or stop at a time; the stand-ins themselves do not keep the lock (9>&- below).
exec 9>"$state/start.lock"
flock -w 120 9
case "$1" in
  start) start ;;
  stop) stop ;;
  restart) stop; sleep 0.5; start ;;
  *) echo "usage: $0 start|stop|restart" >&2; exit 2 ;;
esac
