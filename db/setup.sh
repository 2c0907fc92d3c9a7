#!/bin/sh
# Starts PostgreSQL when it is down and waits until it answers, creates the role and database
# mt0302 on this machine and loads db/schema.sql and db/sample.sql.
set -e
cd "$(dirname "$0")"
# Every 20 s without an answer, clusters that are down are started; one that is already starting
# is left to come up (pg_ctlcluster then refuses, and the loop waits for it).
for i in $(seq 60); do
    pg_isready -q -h localhost && break
    [ $((i % 20)) != 1 ] || pg_lsclusters -h | while read ver name port status rest; do
        [ "$status" = online ] || pg_ctlcluster "$ver" "$name" start || true
    done
    sleep 1
done
pg_isready -q -h localhost || tail -n 20 /var/log/postgresql/*.log
as_pg() { su postgres -c "psql -v ON_ERROR_STOP=1 -qtAc \"$1\""; }
[ "$(as_pg "SELECT 1 FROM pg_roles WHERE rolname = 'mt0302'")" = 1 ] || as_pg "CREATE ROLE mt0302 LOGIN PASSWORD 'mt0302'"
[ "$(as_pg "SELECT 1 FROM pg_database WHERE datname = 'mt0302'")" = 1 ] || as_pg "CREATE DATABASE mt0302 OWNER mt0302"
PGPASSWORD=mt0302 psql -h localhost -U mt0302 -d mt0302 -v ON_ERROR_STOP=1 -q -f schema.sql -f sample.sql
