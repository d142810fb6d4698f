#!/usr/bin/env bash
# Builds everything, starts the database stand-in with the tests' rows, the WebAgent API stand-in and
# the tests' pages (tests/site) on Mono's ASP.NET host, and runs the tests under Mono.
# Ports (127.0.0.1): site 8180 (fastcgi 9180), WebAgent API 8191; state in .run/tests.
set -euo pipefail
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
dotnet build EvolutionLibrary.slnx
bash stubs/db/start.sh tests/seed.sql
bash stubs/webagent/start.sh http://127.0.0.1:8191/api/ .run/tests
bash example/serve.sh tests/site .run/tests 8180 9180
dotnet test EvolutionLibrary.slnx --no-build "$@"
