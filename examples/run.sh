#!/usr/bin/env bash
# run.sh invoiceId progressivoInvio: after scripts/setup.sh, runs the example against a throwaway
# PostgreSQL holding Absolute.FatturaElettronica's schema and sample.sql, and the stand-in servers
# on 127.0.0.1:18092.
set -e
cd "$(dirname "$0")/.."
scripts/db.sh start
mono stubs/Servers/bin/Debug/net48/StandIn.exe http://127.0.0.1:18092/ example-token >/dev/null &
standin=$!
trap 'kill $standin; scripts/db.sh stop' EXIT
psql -q -h 127.0.0.1 -p 54329 -U postgres -f Absolute.FatturaElettronica/sql/schema.sql -f examples/sample.sql
sleep 1
mono examples/Example/bin/Debug/net48/Example.exe "$@"
