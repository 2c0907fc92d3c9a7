#!/bin/sh
# Starts PostgreSQL when it is down and waits until it answers, creates the role and database
# mt0302 on this machine and loads db/schema.sql and db/sample.sql.
set -e
cd "$(dirname "$0")"
# A server that is still starting (its pid file not yet written) must not be started again:
# pg_ctlcluster would take its pid file for a stale one and remove it.
grep -qx postgres /proc/[0-9]*/comm 2>/dev/null || pg_lsclusters -h | while read ver name port status rest; do
    [ "$status" = online ] || pg_ctlcluster "$ver" "$name" start || true
done
for i in $(seq 30); do pg_isready -q -h localhost && break; sleep 1; done
as_pg() { su postgres -c "psql -v ON_ERROR_STOP=1 -qtAc \"$1\""; }
[ "$(as_pg "SELECT 1 FROM pg_roles WHERE rolname = 'mt0302'")" = 1 ] || as_pg "CREATE ROLE mt0302 LOGIN PASSWORD 'mt0302'"
[ "$(as_pg "SELECT 1 FROM pg_database WHERE datname = 'mt0302'")" = 1 ] || as_pg "CREATE DATABASE mt0302 OWNER mt0302"
PGPASSWORD=mt0302 psql -h localhost -U mt0302 -d mt0302 -v ON_ERROR_STOP=1 -q -f schema.sql -f sample.sql
