#!/bin/bash
# Creates the databases on the local MariaDB and loads their schemas (db/*.sql) when they are
# missing or hold an older version of the schema (the database is then made anew); idempotent.
#   luck_server    the server database: db/server.sql and the rows of db/server_seed.sql
#   luck_business  the business database that tbl_v8_database row 1 points companies at: db/business.sql
#                  and the template company's rows of db/business_seed.sql
#   luck_test      a business database of the tests' own
# Afterwards root reaches the server from 127.0.0.1 over TCP without a password.
set -e
cd "$(dirname "$0")/.."
if mysql -uroot -e "SELECT 1" >/dev/null 2>&1; then sql="mysql -uroot"; else sql="mysql -h127.0.0.1 -uroot"; fi
sql="$sql --default-character-set=utf8mb4"
$sql -e "ALTER USER 'root'@'localhost' IDENTIFIED VIA mysql_native_password USING PASSWORD('') OR unix_socket;
CREATE USER IF NOT EXISTS 'root'@'127.0.0.1' IDENTIFIED BY '';
GRANT ALL PRIVILEGES ON *.* TO 'root'@'127.0.0.1' WITH GRANT OPTION;
FLUSH PRIVILEGES;"
load() {
  local db=$1; shift
  local version; version=$(cat "$@" | sed -n 's/^-- version \([0-9]*\).*/\1/p' | sort -n | tail -1)
  local have; have=$($sql -N -e "SELECT SCHEMA_COMMENT FROM information_schema.SCHEMATA WHERE SCHEMA_NAME='$db'")
  [ -n "$have" ] && [ "$have" -ge "$version" ] 2>/dev/null && return 0
  $sql -e "DROP DATABASE IF EXISTS \`$db\`; CREATE DATABASE \`$db\` CHARACTER SET utf8mb4 COMMENT '$version'"
  cat "$@" | $sql "$db"
  echo "database $db loaded (schema version $version)"
  reloaded=1
}
load luck_server db/server.sql db/server_seed.sql
load luck_business db/business.sql db/business_seed.sql
load luck_test db/business.sql
# What the program cached of the databases' former rows goes with them.
[ -n "$reloaded" ] && command -v redis-cli >/dev/null && { redis-cli FLUSHALL >/dev/null || true; }
exit 0
