#!/usr/bin/env bash
# Starts PostgreSQL 15 from Debian's package (installing it when missing), creates the role and database pms
# when missing and loads schema.sql into it; the data stays from one run to the next.
set -e
cd "$(dirname "$0")"
as_postgres() { if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else "$@"; fi; }
if ! command -v pg_ctlcluster >/dev/null; then apt-get update && apt-get install -y postgresql; fi
# a server killed without shutdown leaves its socket lock behind, and a new process may hold the PID it names
pg_lsclusters -h | grep -q online || { as_postgres rm -f /var/run/postgresql/.s.PGSQL.5432.lock; as_postgres pg_ctlcluster 15 main start; }
as_postgres psql -tAc "SELECT 1 FROM pg_roles WHERE rolname='pms'" | grep -q 1 ||
    as_postgres psql -c "CREATE ROLE pms LOGIN PASSWORD 'pms'"
as_postgres psql -tAc "SELECT 1 FROM pg_database WHERE datname='pms'" | grep -q 1 ||
    as_postgres psql -c "CREATE DATABASE pms OWNER pms"
PGPASSWORD=pms PGOPTIONS="-c client_min_messages=warning" psql -q -h 127.0.0.1 -U pms -d pms -f schema.sql
