#!/usr/bin/env bash
# Builds everything, starts the database stand-in with the tests' rows, and runs the tests under Mono.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build EvolutionLibrary.slnx
bash stubs/db/start.sh tests/seed.sql
MONO_IOMAP=all dotnet test EvolutionLibrary.slnx --no-build "$@"
