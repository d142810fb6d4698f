#!/usr/bin/env bash
# Starts the example script site on Mono's ASP.NET host: builds, starts the database stand-in with the
# sample rows, the WebAgent API stand-in and the site, and prints the URL to open.
# Ports (127.0.0.1): site 8080 (fastcgi 9080), database 3416 (MariaDB 3417), WebAgent API 8091;
# the site's Web.config names the same ports. State in .run/example.
set -euo pipefail
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
dotnet build EvolutionLibrary.slnx
EVO_RUN_DIR=.run/example-db EVO_DB_PORT=3417 EVO_DB_PROXY_PORT=3416 bash stubs/db/start.sh example/sample.sql
bash stubs/webagent/start.sh http://127.0.0.1:8091/api/ .run/example
bash example/serve.sh example .run/example 8080 9080
echo "Open http://127.0.0.1:8080/Default.aspx?IdSujeto=1&IdCampanya=1&IdAgente=1&IdSesionAgente=1&IdTrans=100&SentidoContacto=1&IdCallingDevice=612345678&Dnis=900000000&Localizador=612345678"
echo "(with &AgentApp=1&waAPIToken=demo&WebAgentAPI=http://127.0.0.1:8091/api a disposition closes through the WebAgent API stand-in)"
