#!/bin/bash
# Stops what start.sh started (nginx and fastcgi-mono-server4; PostgreSQL keeps running).
RUN="$(cd "$(dirname "$0")" && pwd)/run"
[ -f "$RUN/nginx.pid" ] && kill "$(cat "$RUN/nginx.pid")" 2>/dev/null
[ -f "$RUN/fastcgi.pid" ] && kill "$(cat "$RUN/fastcgi.pid")" 2>/dev/null
rm -f "$RUN/nginx.pid" "$RUN/fastcgi.pid"
