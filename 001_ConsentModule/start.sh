#!/usr/bin/env bash
# Starts the consent module (001) served by the UMS site (002): publishes the client, lays it out beside the site
# (nginx serves it at /consent/ and hands its api/ calls to the site's Web API at /api/), then starts the UMS site
# as 002_FenvoRo/start.sh does (PORT, OUT_DIR as there): http://127.0.0.1:${PORT:-8085}/consent/
set -eu
cd "$(dirname "$0")"
OUT=${OUT_DIR:-$PWD/../002_FenvoRo/out}
CLIENT=$OUT/client
dotnet publish ConsentModule.csproj -c Release -nologo -v q -o "$OUT/consent-publish"
rm -rf "$CLIENT" && mkdir -p "$CLIENT"
cp -r "$OUT/consent-publish/wwwroot" "$CLIENT/consent"
sed -i 's#<base href="/" />#<base href="/consent/" />#' "$CLIENT/consent/index.html"
export NGINX_EXTRA="location /consent/api/ { rewrite ^/consent/(api/.*)\$ /\$1 last; }
    location /consent/ { include /etc/nginx/mime.types; root $CLIENT; try_files \$uri /consent/index.html; }"
exec ../002_FenvoRo/start.sh
