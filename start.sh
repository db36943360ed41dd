#!/bin/bash
# Serves the site in src/ on http://127.0.0.1:PORT/ (PORT is the first argument, 8080 unless
# told): fastcgi-mono-server4 runs the ASP.NET pages, nginx passes requests to it. Runs in the
# foreground; stopping it (Ctrl-C, SIGTERM) ends both processes. FTPSERVER_STATE names the FTP
# server stand-in's state file; unless it is set, a scratch copy of stubs/state.xml is used.
set -e
here=$(cd "$(dirname "$0")" && pwd)
site=$here/src
port=${1:-8080}
scratch=$(mktemp -d)
# nginx's workers (user nobody when started as root) keep request bodies in it.
chmod 755 "$scratch"
if [ -z "$FTPSERVER_STATE" ]; then
	cp "$here/stubs/state.xml" "$scratch/state.xml"
	export FTPSERVER_STATE=$scratch/state.xml
fi
# Mono compiles the pages under TMPDIR; a folder of its own keeps sites apart.
export TMPDIR=$scratch
fcgi=$(python3 -c 'import socket;s=socket.socket();s.bind(("127.0.0.1",0));print(s.getsockname()[1])')
mkdir -p "$scratch/tmp"
cat > "$scratch/nginx.conf" <<CONF
daemon off;
worker_processes 1;
pid $scratch/nginx.pid;
error_log $scratch/nginx-error.log;
events { worker_connections 64; }
http {
	access_log off;
	client_body_temp_path $scratch/tmp/body;
	fastcgi_temp_path $scratch/tmp/fastcgi;
	proxy_temp_path $scratch/tmp/proxy;
	uwsgi_temp_path $scratch/tmp/uwsgi;
	scgi_temp_path $scratch/tmp/scgi;
	server {
		listen 127.0.0.1:$port;
		root $site;
		index default.aspx;
		location / {
			fastcgi_pass 127.0.0.1:$fcgi;
			include /etc/nginx/fastcgi_params;
			fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
			fastcgi_param PATH_INFO "";
		}
	}
}
CONF
fastcgi-mono-server4 /applications=/:"$site" /socket=tcp:127.0.0.1:$fcgi &
mono_pid=$!
nginx -c "$scratch/nginx.conf" -e "$scratch/nginx-error.log" &
nginx_pid=$!
stop() { kill $nginx_pid $mono_pid 2>/dev/null; wait $nginx_pid $mono_pid 2>/dev/null; rm -rf "$scratch"; exit 0; }
trap stop INT TERM
echo "Serving $site on http://127.0.0.1:$port/"
wait
