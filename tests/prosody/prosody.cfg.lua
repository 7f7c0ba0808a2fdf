-- Prosody for the tests and tries: plain XMPP on 127.0.0.1, port 4222 (the client's IM port), no TLS.
-- start.sh sets PROSODY_RUN_DIR: data, pid file and log live there.
run_as_root = true
pidfile = ENV_PROSODY_RUN_DIR .. "/prosody.pid"
data_path = ENV_PROSODY_RUN_DIR .. "/data"
log = { info = ENV_PROSODY_RUN_DIR .. "/prosody.log" }
certificates = ENV_PROSODY_RUN_DIR

interfaces = { "127.0.0.1" }
c2s_ports = { 4222 }
modules_enabled = { "roster", "saslauth", "disco", "ping", "posix" }
modules_disabled = { "s2s" }

c2s_require_encryption = false
allow_unencrypted_plain_auth = true
authentication = "internal_plain"
storage = "internal"

VirtualHost "localhost"

-- Chat rooms; a room opens on the first join (the client's rooms are created by its HTTP service).
Component "conference.localhost" "muc"
    muc_room_locking = false
