#!/usr/bin/env bash
# Starts the local PostgreSQL, creates the role and database of ParametrosConfig's default
# connection and applies the settings table. Running it again does no harm.
set -e
cd "$(dirname "$0")"
command -v pg_ctlcluster >/dev/null || { apt-get update && apt-get install -y postgresql; }
# A server that does not answer is started again; one killed without a stop leaves lock files
# whose pid another process may hold by now.
if ! pg_isready -q; then
    rm -f /var/run/postgresql/.s.PGSQL.5432.lock
    pg_ctlcluster 15 main restart
fi
sql() { runuser -u postgres -- psql -v ON_ERROR_STOP=1 -qtAc "$1"; }
[ "$(sql "SELECT 1 FROM pg_roles WHERE rolname = 'jallenix'")" = 1 ] ||
    sql "CREATE ROLE jallenix LOGIN PASSWORD 'jallenix'"
[ "$(sql "SELECT 1 FROM pg_database WHERE datname = 'jallenix'")" = 1 ] ||
    sql "CREATE DATABASE jallenix OWNER jallenix"
PGPASSWORD=jallenix PGOPTIONS='-c client_min_messages=warning' \
    psql -h 127.0.0.1 -U jallenix -d jallenix -v ON_ERROR_STOP=1 -q -f src/DATAENTITIES/ParametrosConfig.sql
