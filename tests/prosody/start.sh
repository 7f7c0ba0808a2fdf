#!/usr/bin/env bash
# Starts the XMPP server for the tests: prosody from prosody.cfg.lua on 127.0.0.1:4222, virtual host
# "localhost", rooms on "conference.localhost", accounts alice and bob (password "secret").
# Data, pid file and log go to $PROSODY_RUN_DIR (a new temp folder when unset).
# Stop: kill "$(cat "$PROSODY_RUN_DIR/prosody.pid")"
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
cfg="$here/prosody.cfg.lua"
export PROSODY_RUN_DIR="${PROSODY_RUN_DIR:-$(mktemp -d)}"
mkdir -p "$PROSODY_RUN_DIR/data"

if ! command -v prosody >/dev/null; then
    apt-get update >&2 && DEBIAN_FRONTEND=noninteractive apt-get install -y prosody >&2
fi

for user in alice bob; do
    prosodyctl --config "$cfg" register "$user" localhost secret >&2
done
prosody --config "$cfg" -D

for _ in $(seq 50); do
    if (exec 3<>/dev/tcp/127.0.0.1/4222) 2>/dev/null; then
        echo "prosody up on 127.0.0.1:4222 (run dir $PROSODY_RUN_DIR)" >&2
        exit 0
    fi
    sleep 0.2
done
echo "prosody did not start; log:" >&2
cat "$PROSODY_RUN_DIR/prosody.log" >&2 || true
exit 1
