#!/usr/bin/env bash
# Builds SelfEvaluation, lays the site out under 006_SelfEvaluation/run/site, creates its SQLite database
# when absent and serves it with fastcgi-mono-server4 behind nginx on http://127.0.0.1:8016/ .
# Mail (the reminders) is written to run/site/App_Data/mail.
set -euo pipefail
part=$(cd "$(dirname "$0")" && pwd)
run="${SELFEVAL_RUN:-$part/run}"; site="$run/site"
http_port=${SELFEVAL_PORT:-8016}; fcgi_port=${SELFEVAL_FASTCGI_PORT:-9016}

if ! command -v fastcgi-mono-server4 >/dev/null || ! command -v nginx >/dev/null || ! command -v mono >/dev/null || ! command -v python3 >/dev/null || ! command -v curl >/dev/null; then
  apt-get update && apt-get install -y mono-complete mono-fastcgi-server4 nginx-light libsqlite3-0 python3 curl
fi

dotnet build "$part/SelfEvaluation.Plugins.Standard/SelfEvaluation.Plugins.Standard.csproj" -nologo -v q
mkdir -p "$site/bin" "$site/App_Data/mail" "$run/logs"
cp -r "$part/site/." "$site/"
cp "$part/bin/Debug/"*.dll "$site/bin/"
cp "$part/SelfEvaluation.Plugins.Standard/bin/Debug/net48/SelfEvaluation.Plugins.Standard.dll" "$site/bin/"
sed -i "s#Data Source=App_Data/#Data Source=$site/App_Data/#g" "$site/Web.config"
sed -i "s#pickupDirectoryLocation=\"App_Data/mail\"#pickupDirectoryLocation=\"$site/App_Data/mail\"#" "$site/Web.config"

# the first administrator's password: SELFEVAL_ADMIN_PASSWORD, or a new random one, printed once
if [ ! -s "$site/App_Data/passwords.txt" ]; then
  password=${SELFEVAL_ADMIN_PASSWORD:-$(python3 -c 'import secrets; print(secrets.token_urlsafe(12))')}
  python3 - "$site/App_Data/passwords.txt" "$password" <<'PY'
import base64, hashlib, os, sys
salt = os.urandom(16); iterations = 10000
digest = hashlib.pbkdf2_hmac('sha1', sys.argv[2].encode(), salt, iterations, 20)
open(sys.argv[1], 'w').write('usr0001:%d:%s:%s\n' % (iterations, base64.b64encode(salt).decode(), base64.b64encode(digest).decode()))
PY
  echo "administrator: login usr0001, password $password"
fi

for pidfile in "$run/fastcgi.pid" "$run/nginx.pid"; do
  if [ -s "$pidfile" ] && kill -0 "$(cat "$pidfile")" 2>/dev/null; then kill "$(cat "$pidfile")"; sleep 1; fi
done

cat > "$run/nginx.conf" <<NGINX
worker_processes 1;
pid $run/nginx.pid;
error_log $run/logs/nginx-error.log;
events { worker_connections 64; }
http {
  access_log $run/logs/nginx-access.log;
  client_body_temp_path $run/nginx-body;
  fastcgi_temp_path $run/nginx-fastcgi;
  proxy_temp_path $run/nginx-proxy;
  uwsgi_temp_path $run/nginx-uwsgi;
  scgi_temp_path $run/nginx-scgi;
  client_max_body_size 50m;
  server {
    listen 127.0.0.1:$http_port;
    root $site;
    index Default.aspx;
    location / {
      fastcgi_pass 127.0.0.1:$fcgi_port;
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
    }
  }
}
NGINX

cd "$site"
setsid nohup fastcgi-mono-server4 /applications=/:"$site" /socket=tcp:127.0.0.1:$fcgi_port < /dev/null > "$run/logs/fastcgi.log" 2>&1 &
echo $! > "$run/fastcgi.pid"
disown
nginx -c "$run/nginx.conf" < /dev/null > /dev/null 2>&1

# the first request builds the session factory, which creates the tables from the mappings
for i in $(seq 1 60); do
  if curl -sf -o /dev/null "http://127.0.0.1:$http_port/Login.aspx"; then break; fi
  sleep 1
done
python3 - "$site/App_Data/selfeval.db" "$part/seed.sql" "$part/schema.sql" "$site/App_Data/caps.db" "$part/caps.sql" <<'PY'
import sqlite3, sys
db = sqlite3.connect(sys.argv[1])
if db.execute("SELECT COUNT(*) FROM sqlite_master WHERE name = 'Users'").fetchone()[0] and not db.execute("SELECT COUNT(*) FROM Users").fetchone()[0]:
    db.executescript(open(sys.argv[2]).read())
db.executescript(open(sys.argv[3]).read())
db.commit()
caps = sqlite3.connect(sys.argv[4])
caps.executescript(open(sys.argv[5]).read())
caps.commit()
PY
echo "SelfEvaluation: http://127.0.0.1:$http_port/"
