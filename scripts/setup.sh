#!/bin/bash
# Installs what a new Debian machine lacks, then starts MariaDB and Redis on 127.0.0.1
# and loads the schemas (scripts/db.sh) when they are missing.
set -e
cd "$(dirname "$0")/.."
need=""
for p in mono-complete mariadb-server redis-server nginx mono-fastcgi-server4 ca-certificates-mono; do
  dpkg -s "$p" >/dev/null 2>&1 || need="$need $p"
done
if [ -n "$need" ]; then
  apt-get update -q
  DEBIAN_FRONTEND=noninteractive apt-get install -y -q $need
fi
if ! command -v dotnet >/dev/null; then
  echo "the .NET SDK (dotnet) is needed to build" >&2; exit 1
fi
# Redis
if ! redis-cli -h 127.0.0.1 ping >/dev/null 2>&1; then
  redis-server --bind 127.0.0.1 --port 6379 --daemonize yes --save "" >/dev/null
fi
# MariaDB
if ! mysqladmin -h 127.0.0.1 -uroot status >/dev/null 2>&1 && ! mysqladmin -uroot status >/dev/null 2>&1; then
  mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
  [ -d /var/lib/mysql/mysql ] || mysql_install_db --user=mysql >/dev/null
  (mysqld_safe --bind-address=127.0.0.1 >/dev/null 2>&1 &)
  for i in $(seq 1 60); do mysqladmin -uroot status >/dev/null 2>&1 && break; sleep 1; done
fi
[ -f scripts/db.sh ] && bash scripts/db.sh
exit 0
