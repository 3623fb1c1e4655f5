#!/usr/bin/env bash
# Starts the guardian site GuardianMVC (004_Models, ASP.NET MVC 5): builds it, lays out the site folder (out/site,
# assemblies in bin/), creates its database from the SQL files when absent and serves it with fastcgi-mono-server4
# behind nginx on http://127.0.0.1:${PORT:-8017}/ until stopped (Ctrl-C or SIGTERM stops both servers).
# Mail (the PINs) is written to out/site/App_Data/mail; SMS (the PINs) go to the SMS gateway stand-in (stubs/SmsGateway)
# on port PORT+12, which records them in out/sms-sent.txt.
set -eu
cd "$(dirname "$0")"
HERE=$PWD
PORT=${PORT:-8017}
FCGI_PORT=${FCGI_PORT:-$((PORT + 1000))}
SMS_GATEWAY_PORT=${SMS_GATEWAY_PORT:-$((PORT + 12))}
OUT=${OUT_DIR:-$HERE/out}
SITE=$OUT/site

missing=""
command -v mono >/dev/null || missing="$missing mono-complete"
command -v fastcgi-mono-server4 >/dev/null || missing="$missing mono-fastcgi-server4"
command -v nginx >/dev/null || [ -x /usr/sbin/nginx ] || missing="$missing nginx-light"
[ -e /usr/lib/*/libsqlite3.so.0 ] || missing="$missing libsqlite3-0"
if [ -n "$missing" ]; then apt-get update && apt-get install -y $missing; fi

dotnet build GuardianMVC.csproj -nologo -v q
mkdir -p "$SITE/bin" "$SITE/App_Data/mail" "$OUT/eventlog" "$OUT/nginx"
rm -rf "$SITE/Views"
cp -r site/. "$SITE/"
sed -i "s|pickupDirectoryLocation=\"App_Data/mail\"|pickupDirectoryLocation=\"$SITE/App_Data/mail\"|" "$SITE/Web.config"
cp bin/Debug/net48/*.dll "$SITE/bin/"
NUGET=${NUGET_PACKAGES:-$HOME/.nuget/packages}
cp "$NUGET"/microsoft.aspnet.mvc/5.2.6/lib/net45/System.Web.Mvc.dll "$NUGET"/microsoft.aspnet.webpages/3.2.6/lib/net45/*.dll \
   "$NUGET"/microsoft.aspnet.razor/3.2.6/lib/net45/System.Web.Razor.dll "$SITE/bin/"
# The SMS gateway stand-in (stubs/SmsGateway) the setting SMSGateway points at.
dotnet build ../stubs/SmsGateway/SmsGateway.csproj -nologo -v q -o "$OUT/smsgateway"
sed -i "s|<add key=\"SMSGateway\" value=\"[^\"]*\" />|<add key=\"SMSGateway\" value=\"http://127.0.0.1:$SMS_GATEWAY_PORT/send\" />|" "$SITE/Web.config"

if [ ! -f "$SITE/App_Data/guardian.db" ]; then
  dotnet run --file ../005_GuardianWebCore/sql/create-database.cs -- "$SITE/App_Data/guardian.db" \
    ../007_C/sql/schema.sql ../005_GuardianWebCore/sql/schema.sql sql/schema.sql ../005_GuardianWebCore/sql/seed.sql
fi

cat > "$OUT/nginx/nginx.conf" <<CONF
pid $OUT/nginx/nginx.pid;
error_log $OUT/nginx/error.log;
daemon off;
events { }
http {
  access_log $OUT/nginx/access.log;
  client_body_temp_path $OUT/nginx;
  fastcgi_temp_path $OUT/nginx;
  server {
    listen 127.0.0.1:$PORT;
    root $SITE;
    location / {
      fastcgi_pass 127.0.0.1:$FCGI_PORT;
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
    }
  }
}
CONF

export MONO_EVENTLOG_TYPE=local:$OUT/eventlog
fastcgi-mono-server4 /applications=/:"$SITE" /socket=tcp:127.0.0.1:$FCGI_PORT > "$OUT/fastcgi.log" 2>&1 &
FCGI_PID=$!
/usr/sbin/nginx -c "$OUT/nginx/nginx.conf" -p "$OUT/nginx" &
NGINX_PID=$!
mono "$OUT/smsgateway/SmsGateway.exe" $SMS_GATEWAY_PORT "$OUT/sms-sent.txt" > "$OUT/smsgateway.log" 2>&1 &
GATEWAY_PID=$!
trap 'kill $NGINX_PID $FCGI_PID $GATEWAY_PID 2>/dev/null; wait 2>/dev/null' EXIT INT TERM
echo "GuardianMVC: http://127.0.0.1:$PORT/ (SMS gateway stand-in: http://127.0.0.1:$SMS_GATEWAY_PORT/send, messages in $OUT/sms-sent.txt)"
wait -n $FCGI_PID $NGINX_PID
