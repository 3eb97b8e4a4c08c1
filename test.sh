#!/usr/bin/env bash
# Builds everything and runs the tests on a throwaway PostgreSQL.
set -e
cd "$(dirname "$0")"
scripts/setup.sh
scripts/db.sh start
trap 'scripts/db.sh stop' EXIT
dotnet test tests/Tests.csproj --no-build -nologo
