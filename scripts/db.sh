#!/usr/bin/env bash
# db.sh start|stop: a throwaway PostgreSQL on 127.0.0.1:54329 (trust, user postgres), run as the
# postgres user since initdb and postgres refuse root.
set -e
dir=/tmp/fatture-pg
bin=$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -n 1)
as_postgres() { if [ "$(id -u)" = 0 ]; then su postgres -s /bin/sh -c "$1"; else sh -c "$1"; fi; }
case "$1" in
  start)
    as_postgres "$bin/pg_ctl -D $dir/data -m fast stop" >/dev/null 2>&1 || true
    rm -rf "$dir" && mkdir -p "$dir"
    [ "$(id -u)" = 0 ] && chown postgres "$dir"
    as_postgres "$bin/initdb -D $dir/data -A trust -U postgres >$dir/initdb.log && $bin/pg_ctl -D $dir/data -o '-h 127.0.0.1 -p 54329 -k $dir' -l $dir/server.log -w start >/dev/null"
    ;;
  stop)
    as_postgres "$bin/pg_ctl -D $dir/data -m fast stop" >/dev/null
    ;;
esac
