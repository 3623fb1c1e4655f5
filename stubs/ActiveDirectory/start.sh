#!/usr/bin/env bash
# Stands in for Active Directory: starts Debian's slapd (package slapd) on 127.0.0.1:PORT with the users-and-groups
# schema of ad.schema and the memberof overlay, one database under FOLDER whose suffix is empty, so that
# "LDAP://127.0.0.1:PORT" is the domain's root and "LDAP://127.0.0.1:PORT/CN=<group>" a group in it, as the site
# forms its paths. The service account is cn=admin with the password PASSWORD; a bind with no account stands for the
# site's own identity in its domain and may write too. Entries in SEED (LDIF) are added
# after the start. Usage: start.sh FOLDER PORT PASSWORD [SEED]; it prints slapd's process id.
set -eu
HERE=$(cd "$(dirname "$0")" && pwd)
FOLDER=$1; PORT=$2; PASSWORD=$3; SEED=${4:-}
command -v slapd >/dev/null || [ -x /usr/sbin/slapd ] || { apt-get update -q && DEBIAN_FRONTEND=noninteractive apt-get install -y -q slapd ldap-utils; }
mkdir -p "$FOLDER/db"
cat > "$FOLDER/slapd.conf" <<CONF
include /etc/ldap/schema/core.schema
include /etc/ldap/schema/cosine.schema
include /etc/ldap/schema/inetorgperson.schema
include $HERE/ad.schema
pidfile $FOLDER/slapd.pid
allow update_anon
modulepath /usr/lib/ldap
moduleload back_mdb
moduleload memberof
database mdb
suffix ""
rootdn "cn=admin"
rootpw $PASSWORD
directory $FOLDER/db
# anyone bound may write, as the site's own process identity may in its domain (Connect2Domain binds with no account)
access to * by * write
overlay memberof
memberof-group-oc group
memberof-member-ad member
memberof-memberof-ad memberOf
CONF
/usr/sbin/slapd -f "$FOLDER/slapd.conf" -h "ldap://127.0.0.1:$PORT/"
for i in $(seq 50); do [ -s "$FOLDER/slapd.pid" ] && ldapsearch -x -H "ldap://127.0.0.1:$PORT" -b "" -s base >/dev/null 2>&1 && break; sleep 0.1; done
if [ -n "$SEED" ]; then ldapadd -x -c -H "ldap://127.0.0.1:$PORT" -D cn=admin -w "$PASSWORD" -f "$SEED" >/dev/null; fi
cat "$FOLDER/slapd.pid"
