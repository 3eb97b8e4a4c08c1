#!/usr/bin/env bash
# Installs what is missing (Mono, PostgreSQL) from Debian's packages and builds the solution.
set -e
cd "$(dirname "$0")/.."
need=""
command -v mono >/dev/null || need="$need mono-complete"
ls /usr/lib/postgresql/*/bin/initdb >/dev/null 2>&1 || need="$need postgresql"
if [ -n "$need" ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $need >/dev/null
fi
dotnet build Fatture.slnx -nologo -v q
