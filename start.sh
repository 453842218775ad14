#!/usr/bin/env bash
# Builds the control, puts it in example/bin and serves example/Login.aspx on 127.0.0.1:
# nginx on $PORT (8080) hands the page to fastcgi-mono-server4 on $FASTCGI_PORT (9000).
set -e
cd "$(dirname "$0")"
port=${PORT:-8080}
fcgi=${FASTCGI_PORT:-9000}
run=$PWD/obj/example
dotnet build -nologo -v q
mkdir -p example/bin "$run"
cp bin/Debug/net48/FaithCMSControls.dll example/bin/
cat > "$run/nginx.conf" <<CONF
daemon off;
pid $run/nginx.pid;
error_log $run/nginx.log;
events {}
http {
    access_log off;
    server {
        listen 127.0.0.1:$port;
        root $PWD/example;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:$fcgi;
        }
    }
}
CONF
fastcgi-mono-server4 /applications=/:$PWD/example /socket=tcp:127.0.0.1:$fcgi &
echo $! > "$run/host.pid"
trap 'kill $(cat "$run/host.pid") 2>/dev/null' EXIT
echo "Open http://127.0.0.1:$port/Login.aspx"
nginx -c "$run/nginx.conf"
