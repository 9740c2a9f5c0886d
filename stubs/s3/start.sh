#!/bin/sh
# Starts the S3 stand-in (s3rver + ACL storage, see server.js) in the background on 127.0.0.1:PORT
# with its data in DATADIR, waits until it answers, and prints its pid.
# Usage: stubs/s3/start.sh PORT DATADIR
set -e
cd "$(dirname "$0")"
PORT="$1"; DATA="$2"
[ -n "$PORT" ] && [ -n "$DATA" ] || { echo "usage: $0 PORT DATADIR" >&2; exit 2; }
[ -d node_modules ] || npm ci --no-audit --no-fund >&2
mkdir -p "$DATA"
node server.js "$PORT" "$DATA" >"$DATA.log" 2>&1 &
PID=$!
i=0
until curl -s -o /dev/null "http://127.0.0.1:$PORT/"; do
  kill -0 "$PID" 2>/dev/null || { cat "$DATA.log" >&2; exit 1; }
  i=$((i + 1)); [ "$i" -lt 100 ] || { kill "$PID"; echo "stand-in did not answer" >&2; exit 1; }
  sleep 0.1
done
echo "$PID"
