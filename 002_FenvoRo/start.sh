#!/usr/bin/env bash
# Starts the UMS site (002_FenvoRo): builds it, lays out the site folder (out/site, assemblies in bin/),
# creates its database from sql/ when absent and serves it with fastcgi-mono-server4 behind nginx
# on http://127.0.0.1:${PORT:-8085}/ until stopped (Ctrl-C or SIGTERM stops both servers).
set -eu
cd "$(dirname "$0")"
HERE=$PWD
PORT=${PORT:-8085}
FCGI_PORT=${FCGI_PORT:-$((PORT + 1000))}
SMS_GATEWAY_PORT=${SMS_GATEWAY_PORT:-$((PORT + 12))}
PARKING_PORT=${PARKING_PORT:-$((PORT + 13))}
SCRIVE_HUB_PORT=${SCRIVE_HUB_PORT:-$((PORT + 14))}
OUT=${OUT_DIR:-$HERE/out}
SITE=$OUT/site

missing=""
command -v mono >/dev/null || missing="$missing mono-complete"
command -v fastcgi-mono-server4 >/dev/null || missing="$missing mono-fastcgi-server4"
command -v nginx >/dev/null || [ -x /usr/sbin/nginx ] || missing="$missing nginx-light"
[ -e /usr/lib/*/libsqlite3.so.0 ] || missing="$missing libsqlite3-0"
if [ -n "$missing" ]; then apt-get update && apt-get install -y $missing; fi

dotnet build FenvoRo.csproj -nologo -v q
mkdir -p "$SITE/bin" "$SITE/App_Data" "$OUT/eventlog" "$OUT/nginx"
cp -r site/. "$SITE/"
cp bin/Debug/net48/*.dll "$SITE/bin/"
# The SMS gateway stand-in (stubs/SmsGateway) the site's SMS settings point at.
dotnet build ../stubs/SmsGateway/SmsGateway.csproj -nologo -v q -o "$OUT/smsgateway"
echo "UPDATE SMSSettings SET ModemURL = 'http://127.0.0.1:$SMS_GATEWAY_PORT/send';" > "$OUT/sms-gateway.sql"
# The parking service stand-in (stubs/ParkingService) that the parking systems' addresses (ParkingAdminServers.Url) point at.
dotnet build ../stubs/ParkingService/ParkingService.csproj -nologo -v q -o "$OUT/parkingservice"
# The UMS programs' stand-in (stubs/UmsPrograms) laid in the UMS install folder as AddUser.exe and GroupFolderExe.exe
# (their calls recorded in $OUT/ums/record.txt); the site's setting UMSInstallLocation names that folder.
dotnet build ../stubs/UmsPrograms/UmsPrograms.csproj -nologo -v q -o "$OUT/umsprograms"
mkdir -p "$OUT/ums"
cp "$OUT/umsprograms/UmsPrograms.exe" "$OUT/ums/AddUser.exe"
cp "$OUT/umsprograms/UmsPrograms.exe" "$OUT/ums/GroupFolderExe.exe"
sed -i "s|<add key=\"UMSInstallLocation\" value=\"[^\"]*\" />|<add key=\"UMSInstallLocation\" value=\"$OUT/ums/\" />|" "$SITE/Web.config"
# The Scrive eID hub stand-in (stubs/ScriveHub) that the MitID log-in goes to: the site's setting ScriveHubAddress names it.
dotnet build ../stubs/ScriveHub/ScriveHub.csproj -nologo -v q -o "$OUT/scrivehub"
sed -i "s|<add key=\"ScriveHubAddress\" value=\"[^\"]*\" />|<add key=\"ScriveHubAddress\" value=\"http://127.0.0.1:$SCRIVE_HUB_PORT/\" />|" "$SITE/Web.config"
# The salt the site encrypts its stored secrets and signs the app's tokens with (setting LoginSalt): made once for the site
# folder and kept beside it, so that the app's tokens stay good when the site starts again.
[ -s "$OUT/login-salt" ] || head -c 32 /dev/urandom | base64 > "$OUT/login-salt"
sed -i "s|<add key=\"LoginSalt\" value=\"[^\"]*\" />|<add key=\"LoginSalt\" value=\"$(cat "$OUT/login-salt")\" />|" "$SITE/Web.config"

if [ ! -f "$SITE/App_Data/UMS.db" ]; then
  (cd "$SITE/bin" && UMS_DB="$SITE/App_Data/UMS.db" \
    UMS_SQL="$HERE/../007_C/sql/schema.sql $HERE/sql/schema.sql $HERE/sql/seed.sql $HERE/sql/translations.sql $OUT/sms-gateway.sql" \
    csharp -r:Microsoft.Data.SqlClient.dll "$HERE/sql/createdb.cs")
fi
# The Scrive eID hub's access token, given as SCRIVE_ACCESS_TOKEN, goes to the hub stand-in and to the site: the Scrive
# settings of its web sites (ScriveSettings), which the site loads at its start.
if [ -n "${SCRIVE_ACCESS_TOKEN:-}" ]; then
  cat > "$OUT/scrive-token.sql" <<SQL
IF NOT EXISTS (Select ID From ScriveSettings) INSERT INTO ScriveSettings (AccessToken) VALUES ('');
UPDATE ScriveSettings SET AccessToken = '$(printf %s "$SCRIVE_ACCESS_TOKEN" | sed "s/'/''/g")';
UPDATE UMSWebGeneralSettings SET ScriveSettings_ID = (Select Min(ID) From ScriveSettings) Where ScriveSettings_ID Is Null;
SQL
  (cd "$SITE/bin" && UMS_DB="$SITE/App_Data/UMS.db" UMS_SQL="$OUT/scrive-token.sql" csharp -r:Microsoft.Data.SqlClient.dll "$HERE/sql/createdb.cs")
fi

# Paths in any letter case reach their file, as on the host the code was written for (it links /login/default.aspx,
# /LoggedIn/default.aspx, /popups/multipleusers.aspx...): each file of the site folder is matched by its path in any case.
(cd "$SITE" && find . -type f ! -path './bin/*' ! -path './App_Data/*' | sed 's|^\.||' \
  | awk '{ p = $0; gsub(/[][.+*?(){}^$|\\]/, "\\\\&", p); print "    \"~*^" p "$\" \"" $0 "\";" }') > "$OUT/nginx/paths.map"

cat > "$OUT/nginx/nginx.conf" <<CONF
pid $OUT/nginx/nginx.pid;
error_log $OUT/nginx/error.log;
daemon off;
events { }
http {
  access_log $OUT/nginx/access.log;
  client_body_temp_path $OUT/nginx;
  fastcgi_temp_path $OUT/nginx;
  map \$uri \$site_uri {
    default \$uri;
    include $OUT/nginx/paths.map;
  }
  server {
    listen 127.0.0.1:$PORT;
    root $SITE;
    ${NGINX_EXTRA:-}
    location / {
      rewrite ^ \$site_uri break;
      fastcgi_pass 127.0.0.1:$FCGI_PORT;
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
    }
  }
}
CONF

export MONO_EVENTLOG_TYPE=local:$OUT/eventlog
# Mono's LDAP client (under System.DirectoryServices) throws now and then on its reader thread or in a connection's finalizer,
# and Mono ends the whole process on an exception thrown there: the site's host is started from a copy whose configuration
# keeps the legacy policy, which goes on, as test.sh starts its test runner
cp /usr/lib/mono/4.5/fastcgi-mono-server4.exe /usr/lib/mono/4.5/fastcgi-mono-server4.exe.config "$OUT/"
sed -i 's|</configuration>|<runtime><legacyUnhandledExceptionPolicy enabled="1" /></runtime></configuration>|' "$OUT/fastcgi-mono-server4.exe.config"
mono "$OUT/fastcgi-mono-server4.exe" /applications=/:"$SITE" /socket=tcp:127.0.0.1:$FCGI_PORT > "$OUT/fastcgi.log" 2>&1 &
FCGI_PID=$!
/usr/sbin/nginx -c "$OUT/nginx/nginx.conf" -p "$OUT/nginx" &
NGINX_PID=$!
mono "$OUT/smsgateway/SmsGateway.exe" $SMS_GATEWAY_PORT "$OUT/sms-sent.txt" "http://127.0.0.1:$PORT/FenvoRo/dalleFenModem/dalleFenModem.asmx" > "$OUT/smsgateway.log" 2>&1 &
GATEWAY_PID=$!
mono "$OUT/parkingservice/ParkingService.exe" $PARKING_PORT "$OUT/parking-calls.txt" > "$OUT/parkingservice.log" 2>&1 &
PARKING_PID=$!
mono "$OUT/scrivehub/ScriveHub.exe" $SCRIVE_HUB_PORT "${SCRIVE_ACCESS_TOKEN:-}" "${SCRIVE_PERSONS:-}" > "$OUT/scrivehub.log" 2>&1 &
SCRIVE_PID=$!
trap 'kill $NGINX_PID $FCGI_PID $GATEWAY_PID $PARKING_PID $SCRIVE_PID 2>/dev/null; wait 2>/dev/null' EXIT INT TERM
echo "UMS site: http://127.0.0.1:$PORT/ (SMS gateway stand-in: http://127.0.0.1:$SMS_GATEWAY_PORT/send, messages in $OUT/sms-sent.txt; parking service stand-in: http://127.0.0.1:$PARKING_PORT/, the address to give ParkingAdminServers.Url; Scrive eID hub stand-in: http://127.0.0.1:$SCRIVE_HUB_PORT/, access token \$SCRIVE_ACCESS_TOKEN, MitID persons from \$SCRIVE_PERSONS)"
wait -n $FCGI_PID $NGINX_PID
