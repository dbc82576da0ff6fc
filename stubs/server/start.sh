#!/usr/bin/env bash
# Starts the servers that the library talks to: PostgreSQL, then server.js (the feed backend's
# stand-in at /api and the real Parse Server at /parse), on http://127.0.0.1:$PORT.
#   bash stubs/server/start.sh             starts them and stays in the foreground
#   bash stubs/server/start.sh CMD [ARGS]  starts them, runs CMD from the project's root, stops the server
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)

export PORT=${PORT:-1337}
export FEED_API_KEY=${FEED_API_KEY:-feed-key}
export PARSE_APP_ID=${PARSE_APP_ID:-lorvetec}
export PARSE_REST_KEY=${PARSE_REST_KEY:-rest-key}
export PARSE_MASTER_KEY=${PARSE_MASTER_KEY:-master-key}
DB_NAME=${DB_NAME:-lorvetec}
DB_USER=${DB_USER:-lorvetec}
DB_PASSWORD=${DB_PASSWORD:-lorvetec}

# PostgreSQL: installed when missing; its first cluster started; the role and database made.
if ! command -v pg_lsclusters > /dev/null
then
    apt-get update && apt-get install -y postgresql
fi
read -r pgversion pgcluster pgport pgstatus _ < <(pg_lsclusters -h | head -n 1)
if [ "$pgstatus" != online ]
then
    pg_ctlcluster "$pgversion" "$pgcluster" start
fi
admin() { (cd / && runuser -u postgres -- psql -p "$pgport" -v ON_ERROR_STOP=1 -qtA "$@"); }
if [ -z "$(admin -v name="$DB_USER" <<< "SELECT 1 FROM pg_roles WHERE rolname = :'name'")" ]
then
    admin -v name="$DB_USER" -v password="$DB_PASSWORD" <<< "CREATE ROLE :\"name\" LOGIN PASSWORD :'password'"
fi
if [ -z "$(admin -v name="$DB_NAME" <<< "SELECT 1 FROM pg_database WHERE datname = :'name'")" ]
then
    (cd / && runuser -u postgres -- createdb -p "$pgport" -O "$DB_USER" "$DB_NAME")
fi
export DATABASE_URI=${DATABASE_URI:-postgres://$DB_USER:$DB_PASSWORD@127.0.0.1:$pgport/$DB_NAME}

cd "$here"
[ -d node_modules ] || npm ci --no-audit --no-fund
if [ $# -eq 0 ]
then
    exec node server.js
fi

node server.js &
server=$!
trap 'kill "$server" 2> /dev/null; wait "$server" 2> /dev/null || true' EXIT
# The server listens only once Parse Server is up and the campaign rows are in.
for _ in $(seq 120)
do
    (echo > "/dev/tcp/127.0.0.1/$PORT") 2> /dev/null && break
    kill -0 "$server" 2> /dev/null || { echo "start.sh: the server stopped" >&2; exit 1; }
    sleep 1
done
(echo > "/dev/tcp/127.0.0.1/$PORT") 2> /dev/null || { echo "start.sh: the server did not start" >&2; exit 1; }
cd "$here/../.."
"$@"
