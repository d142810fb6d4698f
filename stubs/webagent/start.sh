#!/usr/bin/env bash
# Starts the WebAgent API stand-in (WebAgentApi.cs) under Mono, restarting it when it runs.
# Usage: start.sh <prefix, e.g. http://127.0.0.1:8091/api/> <state dir>; closes go to <state dir>/webagent.log
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
mkdir -p "$2"
state=$(cd "$2" && pwd)
[ -f "$state/webagent.pid" ] && kill "$(cat "$state/webagent.pid")" 2>/dev/null || true
[ "$state/WebAgentApi.exe" -nt "$here/WebAgentApi.cs" ] || mcs -out:"$state/WebAgentApi.exe" "$here/WebAgentApi.cs" >/dev/null
: > "$state/webagent.log"
nohup mono "$state/WebAgentApi.exe" "$1" "$state/webagent.log" >"$state/webagent.out" 2>&1 &
echo $! > "$state/webagent.pid"
port=$(echo "$1" | sed -E 's#^https?://[^:/]+:([0-9]+).*#\1#')
for _ in $(seq 40); do (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null && break; sleep 0.25; done
