#!/usr/bin/env bash
# The database stand-in. The library speaks T-SQL through ODBC to the contact center's SQL Server,
# which can't be had here: this starts MariaDB as a user process on 127.0.0.1 (lower_case_table_names=1,
# sql_mode=MSSQL), (re)loads the schema into the databases behind the ConnectionString and
# EvolutionDbDoc settings, and starts TopProxy in front of it, the port that connection strings name.
# Settings (environment): EVO_RUN_DIR (state, default <repo>/.run), EVO_DB_PORT (MariaDB, 3407),
# EVO_DB_PROXY_PORT (the proxy, 3406). Connection strings:
#   Driver={MariaDB Unicode};Server=127.0.0.1;Port=3406;Database=evolution;Uid=evo;Pwd=evo
#   ... Database=evolutiondoc ... for EvolutionDbDoc
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
run=${EVO_RUN_DIR:-$(cd "$here/../.." && pwd)/.run}
port=${EVO_DB_PORT:-3407}
proxy_port=${EVO_DB_PROXY_PORT:-3406}
mkdir -p "$run/mariadb"
run=$(cd "$run" && pwd)
cnf=$run/mariadb/my.cnf
cat > "$cnf" <<CNF
[mysqld]
datadir=$run/mariadb/data
socket=$run/mariadb/mysqld.sock
pid-file=$run/mariadb/mysqld.pid
log-error=$run/mariadb/error.log
port=$port
bind-address=127.0.0.1
user=root
lower_case_table_names=1
sql_mode=MSSQL
skip-ssl
skip-name-resolve
[client]
socket=$run/mariadb/mysqld.sock
CNF

sql() { mariadb --defaults-file="$cnf" -uroot "$@"; }

if [ ! -d "$run/mariadb/data/mysql" ]; then
  mariadb-install-db --defaults-file="$cnf" --auth-root-authentication-method=socket >"$run/mariadb/install.log" 2>&1
fi
if ! sql -e 'SELECT 1' >/dev/null 2>&1; then
  mariadbd --defaults-file="$cnf" >/dev/null 2>&1 &
  for _ in $(seq 60); do sql -e 'SELECT 1' >/dev/null 2>&1 && break; sleep 0.5; done
fi
sql <<SQL
CREATE DATABASE IF NOT EXISTS evolution;
CREATE DATABASE IF NOT EXISTS evolutiondoc;
CREATE USER IF NOT EXISTS 'evo'@'127.0.0.1' IDENTIFIED BY 'evo';
GRANT ALL ON evolution.* TO 'evo'@'127.0.0.1';
GRANT ALL ON evolutiondoc.* TO 'evo'@'127.0.0.1';
SQL
sql evolution < "$here/schema.sql"
sql evolutiondoc < "$here/schema-doc.sql"
for seed in "$@"; do sql evolution < "$seed"; done

if ! (exec 3<>"/dev/tcp/127.0.0.1/$proxy_port") 2>/dev/null; then
  [ "$run/TopProxy.exe" -nt "$here/TopProxy.cs" ] || mcs -out:"$run/TopProxy.exe" "$here/TopProxy.cs" >/dev/null
  nohup mono "$run/TopProxy.exe" "$proxy_port" "$port" >"$run/TopProxy.log" 2>&1 &
  for _ in $(seq 40); do (exec 3<>"/dev/tcp/127.0.0.1/$proxy_port") 2>/dev/null && break; sleep 0.25; done
fi
echo "database stand-in: MariaDB on 127.0.0.1:$port, connection strings on 127.0.0.1:$proxy_port"
