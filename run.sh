#!/usr/bin/env bash
# bash run.sh: installs what is missing, builds, starts PostgreSQL, the SQL Server stand-in (stubs/),
# fastcgi-mono-server4 and nginx, and serves http://127.0.0.1:8080/Default.aspx until stopped.
# bash run.sh test: the same with the site in the background, then the tests; exits non-zero when one fails.
# Either way it stops only what it started.
set -euo pipefail
cd "$(dirname "$0")"
root=$PWD
export PGOPTIONS=--client-min-messages=warning

missing=""
for package in mono-devel mono-fastcgi-server4 nginx-light postgresql; do
	dpkg -s $package >/dev/null 2>&1 || missing="$missing $package"
done
if [ -n "$missing" ]; then
	apt-get update
	DEBIAN_FRONTEND=noninteractive apt-get install -y $missing
fi

dotnet build -nologo -v q stubs/SqlServerStandIn.csproj
dotnet build -nologo -v q 001_Accounts/Accounts.csproj
[ -z "${1:-}" ] || dotnet build -nologo -v q tests/Tests.csproj

pids=()
cluster=""
stop() {
	[ ${#pids[@]} -eq 0 ] || kill "${pids[@]}" 2>/dev/null || true
	[ -z "$cluster" ] || pg_ctlcluster $cluster stop
}
trap stop EXIT
trap 'exit 130' INT TERM
wait_for() { for _ in $(seq 120); do curl -sf -o /dev/null "$1" && return; sleep 1; done; echo "no answer from $1" >&2; exit 1; }

# PostgreSQL, with the role and database that Web.config names, and the schema
version=$(ls /etc/postgresql | sort -n | tail -1)
if ! pg_lsclusters -h | grep -q "^$version main .* online"; then
	pg_ctlcluster $version main start
	cluster="$version main"
fi
setting() { sed -n "s/.*key=\"$1\" value=\"\([^\"]*\)\".*/\1/p" 001_Accounts/Web.config; }
user=$(setting DbUserId) password=$(setting DbPassword) database=$(setting Database)
(cd /tmp && su postgres -c "psql -q -v ON_ERROR_STOP=1 -v user='$user' -v password='$password' -v database='$database'") <<'EOF'
SELECT format('CREATE ROLE %I LOGIN PASSWORD %L', :'user', :'password') WHERE NOT EXISTS (SELECT FROM pg_roles WHERE rolname = :'user') \gexec
SELECT format('CREATE DATABASE %I OWNER %I', :'database', :'user') WHERE NOT EXISTS (SELECT FROM pg_database WHERE datname = :'database') \gexec
EOF
PGPASSWORD=$password psql -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -U "$user" -d "$database" -f 003_DAL/sql/schema.sql

dotnet stubs/bin/Debug/net10.0/SqlServerStandIn.dll & pids+=($!)
fastcgi-mono-server4 /applications=/:$root/001_Accounts/ /socket=tcp:127.0.0.1:9000 & pids+=($!)
nginx -p "$root/001_Accounts/" -c "$root/nginx.conf" & pids+=($!)
wait_for http://127.0.0.1:8080/Default.aspx

if [ -z "${1:-}" ]; then
	echo "Serving http://127.0.0.1:8080/Default.aspx; Ctrl-C stops it."
	wait "${pids[@]}"
else
	runner=$(find "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3" -name xunit.console.exe -path "*net472*")
	mono "$runner" tests/bin/Debug/net48/Tests.dll
fi
