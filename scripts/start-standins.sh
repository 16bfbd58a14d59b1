#!/bin/bash
# Starts the stand-in server (stubs/StandInServer: the HTTPS side of vCenter, its VIMS and the ESXi
# hosts, the vShield Manager, and the web server of the network agent package in stubs/svm/netx/) in
# the background for the inventory $OBLETRO_VCENTER_INVENTORY (default var/vcenter/inventory.xml,
# copied from stubs/vcenter/inventory.xml when missing), unless it already serves that inventory, and
# waits until it listens. Prints "started" or "running". `start-standins.sh stop` stops it.
# State (certificates, pid) in var/standin/, log in var/standin/standin.log; the vShield Manager's
# state in vshield.xml beside the inventory.
set -euo pipefail
cd "$(dirname "$0")/.."
STATE=var/standin
PIDFILE=$STATE/standin.pid
EXE=stubs/StandInServer/bin/Debug/net48/StandInServer.exe
INVENTORY=${OBLETRO_VCENTER_INVENTORY:-$PWD/var/vcenter/inventory.xml}
PACKAGES=$PWD/stubs/svm/netx

pid=$(cat "$PIDFILE" 2>/dev/null || true)
running() { [ -n "$pid" ] && tr '\0' '\n' 2>/dev/null <"/proc/$pid/cmdline" | grep -q 'StandInServer\.exe$'; }
stop() {
  if running; then
    kill "$pid"
    while kill -0 "$pid" 2>/dev/null; do sleep 0.1; done
  fi
  rm -f "$PIDFILE"
}

if [ "${1:-}" = stop ]; then stop; exit 0; fi
serves() { tr '\0' '\n' <"/proc/$pid/cmdline" | grep -qxF "$1"; }
if running && serves "$INVENTORY" && serves "$PACKAGES"; then echo running; exit 0; fi
stop # a server for another inventory, or a stale pid file

if [ ! -f "$INVENTORY" ]; then
  mkdir -p "$(dirname "$INVENTORY")"
  cp stubs/vcenter/inventory.xml "$INVENTORY"
fi
[ -f "$EXE" ] || dotnet build stubs/StandInServer/StandInServer.csproj -nologo -v q >&2
mkdir -p "$STATE"
# Its own process group, so that Ctrl+C in the terminal of start.sh leaves it running for later runs.
set -m
nohup mono "$EXE" "$INVENTORY" "$STATE" "$PACKAGES" >>"$STATE/standin.log" 2>&1 </dev/null &
set +m
for _ in $(seq 600); do
  [ -f "$PIDFILE" ] && { echo started; exit 0; }
  if ! kill -0 $! 2>/dev/null; then break; fi
  sleep 0.1
done
kill $! 2>/dev/null || true
echo "The stand-in server did not start; $STATE/standin.log ends with:" >&2
tail -n 20 "$STATE/standin.log" >&2
exit 1
