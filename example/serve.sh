#!/usr/bin/env bash
# Serves an ASP.NET site with Mono: fastcgi-mono-server4 behind nginx, both on 127.0.0.1.
# Copies the library's assemblies (built by dotnet build) into the site's bin/ first; restarts the
# site when it is already served.
# Usage: serve.sh <site dir> <state dir> <http port> <fastcgi port>
set -euo pipefail
site=$(cd "$1" && pwd)
state=$2 port=$3 fcgi=$4
repo=$(cd "$(dirname "$0")/.." && pwd)
mkdir -p "$state" "$site/bin"
state=$(cd "$state" && pwd)
cp "$repo"/src/bin/Debug/net48/*.dll "$site/bin/"

for pid in "$state/fastcgi.pid" "$state/nginx.pid"; do
  [ -f "$pid" ] && kill "$(cat "$pid")" 2>/dev/null || true
  rm -f "$pid"
done
sleep 0.5

cat > "$state/nginx.conf" <<CONF
daemon on;
pid $state/nginx.pid;
error_log $state/nginx-error.log;
events { worker_connections 64; }
http {
  access_log $state/nginx-access.log;
  client_body_temp_path $state/client_body;
  fastcgi_temp_path $state/fastcgi_temp;
  proxy_temp_path $state/proxy_temp;
  uwsgi_temp_path $state/uwsgi_temp;
  scgi_temp_path $state/scgi_temp;
  server {
    listen 127.0.0.1:$port;
    root $site;
    index Default.aspx;
    location / {
      fastcgi_pass 127.0.0.1:$fcgi;
      include /etc/nginx/fastcgi_params;
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_param PATH_INFO "";
      fastcgi_index Default.aspx;
    }
  }
}
CONF

MONO_IOMAP=all nohup fastcgi-mono-server4 "/applications=/:$site" "/socket=tcp:127.0.0.1:$fcgi" >"$state/fastcgi.log" 2>&1 &
echo $! > "$state/fastcgi.pid"
nginx -c "$state/nginx.conf"
for _ in $(seq 60); do (exec 3<>"/dev/tcp/127.0.0.1/$fcgi") 2>/dev/null && break; sleep 0.5; done
