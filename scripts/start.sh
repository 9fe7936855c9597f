#!/usr/bin/env bash
# Starts the example page: PostgreSQL with the schema and example data, fastcgi-mono-server4 and nginx on 127.0.0.1.
# Usage: scripts/start.sh [port]   (default 8080; the FastCGI server takes port + 1)   scripts/start.sh stop [port]
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
port=${1:-8080}
[ "$port" = stop ] && port=${2:-8080}
run="$root/.run/$port"
stop() {
    for f in "$run"/*.pid; do [ -f "$f" ] && kill "$(cat "$f")" 2>/dev/null || true; rm -f "$f"; done
}
if [ "${1:-}" = stop ]; then stop; exit 0; fi
stop
mkdir -p "$run"

pg_ctlcluster 15 main start 2>/dev/null || true
su postgres -c "psql -qtAc \"SELECT 1 FROM pg_roles WHERE rolname = 'lanravex'\"" | grep -q 1 \
    || su postgres -c "psql -qc \"CREATE ROLE lanravex LOGIN PASSWORD 'lanravex'\""
su postgres -c "psql -qtAc \"SELECT 1 FROM pg_database WHERE datname = 'lanravex'\"" | grep -q 1 \
    || su postgres -c "createdb -O lanravex lanravex"
PGPASSWORD=lanravex psql -q -v ON_ERROR_STOP=1 -c "SET client_min_messages = warning" -h 127.0.0.1 -U lanravex lanravex \
    -f "$root/stubs/DotNetNuke/dnn.sql" -f "$root/src/DesktopModules/LanraVexGallery/Schema.sql" -f "$root/src/Data/example.sql" >/dev/null

[ -f "$root/src/node_modules/jquery/dist/jquery.min.js" ] || npm install --silent --no-save --no-package-lock --prefix "$root/src" jquery >/dev/null
[ -n "${SKIP_BUILD:-}" ] || dotnet build -v q -nologo "$root/src/LanraVexGallery.csproj" >/dev/null
rm -rf "$root"/src/Portals/0/LanraVexGallery-*/*/CacheData/[0-9]* "$root/src/Portals/0/swsuperslidemedia"

cat > "$run/nginx.conf" <<CONF
pid $run/nginx.pid;
error_log $run/nginx-error.log;
events {}
http {
    access_log off;
    client_body_temp_path $run/body; proxy_temp_path $run/proxy; fastcgi_temp_path $run/fastcgi;
    uwsgi_temp_path $run/uwsgi; scgi_temp_path $run/scgi;
    include /etc/nginx/mime.types;
    server {
        listen 127.0.0.1:$port;
        root $root/src;
        location / {
            index Default.aspx;
            fastcgi_pass 127.0.0.1:$((port + 1));
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
        }
        location ~ \.(js|css|jpg|png|webp|gif)\$ { }
    }
}
CONF
nohup fastcgi-mono-server4 /applications=/:"$root/src" /socket=tcp:127.0.0.1:$((port + 1)) > "$run/fastcgi.log" 2>&1 &
echo $! > "$run/fastcgi.pid"
nginx -c "$run/nginx.conf"
for i in $(seq 1 120); do
    curl -sf -o /dev/null "http://127.0.0.1:$port/Default.aspx?tabid=9" && break
    sleep 1
done
echo "Example page: http://127.0.0.1:$port/Default.aspx?tabid=1"
