#!/usr/bin/env bash
# Starts the program: installs what is missing, starts MariaDB with db/septic.sql, builds the site,
# serves it with fastcgi-mono-server4 behind nginx on 127.0.0.1 and prints the address to open.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
site=$root/Septic
run=$root/.run
port=${SITE_PORT:-8080}
fastcgi_port=${FASTCGI_PORT:-9000}

missing=""
for package in mono-devel libgdiplus mono-fastcgi-server4 nginx-light mariadb-server; do
    dpkg -s "$package" >/dev/null 2>&1 || missing="$missing $package"
done
if [ -n "$missing" ]; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y $missing
fi

mariadb-admin ping >/dev/null 2>&1 || service mariadb start
mariadb < "$root/db/septic.sql"

dotnet build "$root/Septic.csproj" -nologo -v q

mkdir -p "$run"
for pidfile in "$run/fastcgi.pid" "$run/nginx.pid"; do
    if [ -f "$pidfile" ]; then kill "$(cat "$pidfile")" 2>/dev/null || true; rm -f "$pidfile"; fi
done
sleep 1

setsid fastcgi-mono-server4 /applications=/:"$site" /socket=tcp:127.0.0.1:$fastcgi_port \
    >"$run/fastcgi.log" 2>&1 < /dev/null &
echo $! > "$run/fastcgi.pid"

cat > "$run/nginx.conf" <<CONF
pid $run/nginx.pid;
error_log $run/nginx-error.log;
events {}
http {
    access_log off;
    client_max_body_size 20m;
    server {
        listen 127.0.0.1:$port;
        root $site;
        location = / { rewrite ^ /Default.aspx last; }
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
            fastcgi_pass 127.0.0.1:$fastcgi_port;
        }
    }
}
CONF
nginx -c "$run/nginx.conf" -p "$run"

# The first request compiles the pages, so wait until the start page answers
for i in $(seq 1 60); do
    curl -sf -o /dev/null "http://127.0.0.1:$port/Default.aspx" && break
    sleep 2
done
echo "The site is running: open http://127.0.0.1:$port/"
