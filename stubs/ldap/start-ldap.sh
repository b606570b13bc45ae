#!/usr/bin/env bash
# Starts the Active Directory stand-in: Debian's slapd on 127.0.0.1:PORT (3890 unless given) with
# the schema in ad.schema and the directory in sample.ldif, all kept in DIR
# (/tmp/ad-stand-in unless given). Domain example.test; bind as cn=admin,dc=example,dc=test with
# password "secret". Stop it with: kill $(cat DIR/slapd.pid)
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
port=${1:-3890}
dir=${2:-/tmp/ad-stand-in}
if [ -f "$dir/slapd.pid" ]; then kill "$(cat "$dir/slapd.pid")" 2>/dev/null || true; sleep 0.5; fi
rm -rf "$dir"
mkdir -p "$dir/db"
cat > "$dir/slapd.conf" <<CONF
include /etc/ldap/schema/core.schema
include $here/ad.schema
pidfile $dir/slapd.pid
modulepath /usr/lib/ldap
moduleload back_mdb
database mdb
suffix "dc=example,dc=test"
rootdn "cn=admin,dc=example,dc=test"
rootpw secret
directory $dir/db
access to * by users read by anonymous auth
CONF
slapadd -f "$dir/slapd.conf" -l "$here/sample.ldif"
slapd -f "$dir/slapd.conf" -h "ldap://127.0.0.1:$port/"
for _ in $(seq 50); do [ -f "$dir/slapd.pid" ] && break; sleep 0.1; done
