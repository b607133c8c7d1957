#!/usr/bin/env bash
# Builds, starts the SQL Server stand-in (stubs/SqlServer) on 127.0.0.1,14330 with its data in data/,
# creates xplat1 from SysCore's schema when it is missing, and serves web/ on http://127.0.0.1:8080/
# through Debian's fastcgi-mono-server4 behind nginx (Debian's xsp4 4.2 does not start on Mono 6.8).
set -euo pipefail
cd "$(dirname "$0")"
root=$(pwd)
dotnet build Sys.sln -c Release
mkdir -p web/bin data/nginx
cp 003_SysReport/bin/Release/net48/Sys*.dll web/bin/
server=stubs/SqlServer/bin/Release/net10.0/SqlServer.dll
[ -f data/xplat1.db ] || dotnet "$server" --data data --catalog xplat1 --script 002_SysCore/sql/schema.sql
cat > data/nginx/nginx.conf <<CONF
daemon off;
pid $root/data/nginx/nginx.pid;
error_log stderr;
events {}
http {
  access_log off;
  client_body_temp_path $root/data/nginx; fastcgi_temp_path $root/data/nginx;
  proxy_temp_path $root/data/nginx; uwsgi_temp_path $root/data/nginx; scgi_temp_path $root/data/nginx;
  server {
    listen 127.0.0.1:8080;
    root $root/web;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_index Default.aspx;
      fastcgi_pass 127.0.0.1:9000;
    }
  }
}
CONF
trap 'kill $(jobs -p) 2>/dev/null' EXIT
dotnet "$server" --data data --port 14330 &
fastcgi-mono-server4 /applications=/:"$root/web" /socket=tcp:127.0.0.1:9000 &
echo "serving http://127.0.0.1:8080/"
nginx -c "$root/data/nginx/nginx.conf"
