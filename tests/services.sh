#!/usr/bin/env bash
# Starts PostgreSQL and MariaDB on loopback (idempotent) and loads tests/seed.sql into database wrtest
# for user wrtest/wrtest on both. Run as root on Debian (called by .ci/run).
set -eu
cd "$(dirname "$0")"
pgver=$(ls /usr/lib/postgresql | sort -n | tail -1)
pg_lsclusters -h | grep -q . || pg_createcluster "$pgver" main >/dev/null
pg_ctlcluster "$pgver" main status >/dev/null 2>&1 || pg_ctlcluster "$pgver" main start
su postgres -c "psql -tAc \"SELECT 1 FROM pg_roles WHERE rolname='wrtest'\"" | grep -q 1 ||
  su postgres -c "psql -qc \"CREATE ROLE wrtest LOGIN PASSWORD 'wrtest'\""
su postgres -c "psql -tAc \"SELECT 1 FROM pg_database WHERE datname='wrtest'\"" | grep -q 1 ||
  su postgres -c "psql -qc 'CREATE DATABASE wrtest OWNER wrtest'"
PGPASSWORD=wrtest psql -h 127.0.0.1 -U wrtest -d wrtest -q -v ON_ERROR_STOP=1 -f seed.sql >/dev/null 2>&1
PGPASSWORD=wrtest psql -h 127.0.0.1 -U wrtest -d wrtest -q -v ON_ERROR_STOP=1 -f routines.postgres.sql >/dev/null 2>&1

if ! mysqladmin ping >/dev/null 2>&1; then
  mkdir -p /run/mysqld && chown mysql: /run/mysqld
  (service mariadb start || (mysqld_safe --bind-address=127.0.0.1 >/dev/null 2>&1 &)) >/dev/null 2>&1
  for i in $(seq 30); do mysqladmin ping >/dev/null 2>&1 && break; sleep 1; done
fi
mysql -e "CREATE DATABASE IF NOT EXISTS wrtest; CREATE USER IF NOT EXISTS 'wrtest'@'127.0.0.1' IDENTIFIED BY 'wrtest';
  CREATE USER IF NOT EXISTS 'wrtest'@'localhost' IDENTIFIED BY 'wrtest'; GRANT ALL ON wrtest.* TO 'wrtest'@'127.0.0.1';
  GRANT ALL ON wrtest.* TO 'wrtest'@'localhost';"
mysql wrtest < seed.sql
mysql wrtest < routines.mysql.sql

# ODBC (db2 and informix sources in tests): the DSN wrtest, PostgreSQL's ODBC driver on the seed's database, stands in for their servers.
odbcinst -q -s -n wrtest >/dev/null 2>&1 ||
  printf '[wrtest]\nDriver=PostgreSQL Unicode\nServername=127.0.0.1\nPort=5432\nDatabase=wrtest\n' | odbcinst -i -s -l -r >/dev/null
