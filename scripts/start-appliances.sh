#!/bin/bash
# Starts the SSH side of the security appliances (SVMs): Debian's sshd, run as
# /usr/local/sbin/svm-sshd so that its PAM service is svm-sshd, on port 22 of 127.0.0.21-127.0.0.40
# (two instances: one sshd takes at most 16 listen addresses). The account klconfig has the stand-in
# shell stubs/svm/ssh/klshell, and stubs/svm/ssh/klauth checks its password per appliance. Prints
# "started" or "running"; `start-appliances.sh stop` stops it. Configs, host keys, pids and the log
# (sshd.log) in var/svm/. var/svm/inventory names the vCenter inventory ($OBLETRO_VCENTER_INVENTORY,
# default var/vcenter/inventory.xml) whose accounts the appliances accept; each appliance's state is
# in appliances/<ip>/ beside it (see klshell), where the vCenter stand-in deletes its state file when a new VM boots.
# klconfig may not be able to enter the clone or the inventory's folder (a parent that only root may
# enter), so each sshd runs in a mount namespace of its own where /run/svm-sshd/ssh is stubs/svm/ssh
# and /run/svm-sshd/vcenter the inventory's folder; a start for another inventory restarts them.
set -euo pipefail
cd "$(dirname "$0")/.."
S=$PWD/var/svm
SSH=$PWD/stubs/svm/ssh
SSHD=/usr/local/sbin/svm-sshd
R=/run/svm-sshd
running() {
  local pid
  pid=$(cat "$S/sshd$1.pid" 2>/dev/null) && 2>/dev/null <"/proc/$pid/cmdline" tr "\0" " " | grep -qF " -f $S/sshd$1_config "
}
stop() {
  for n in 1 2; do
    if running $n; then pid=$(cat "$S/sshd$n.pid"); kill "$pid"; while kill -0 "$pid" 2>/dev/null; do sleep 0.1; done; fi
    rm -f "$S/sshd$n.pid"
  done
}

if [ "${1:-}" = stop ]; then stop; exit 0; fi
INVENTORY=${OBLETRO_VCENTER_INVENTORY:-$PWD/var/vcenter/inventory.xml}
A=$(dirname "$INVENTORY")/appliances
mkdir -p "$S" "$A"
if running 1 && running 2 && [ "$(cat "$S/inventory")" = "$INVENTORY" ]; then echo running; exit 0; fi
stop # sshds for another inventory, or only one of the two
echo "$INVENTORY" >"$S/inventory"

mkdir -p -m 755 /run/sshd "$R/ssh" "$R/vcenter"
ln -sfn /usr/sbin/sshd "$SSHD"
id klconfig >/dev/null 2>&1 || useradd -r -M -d "$R/vcenter/appliances" -s "$R/ssh/klshell" klconfig
[ "$(getent passwd klconfig | cut -d: -f6-)" = "$R/vcenter/appliances:$R/ssh/klshell" ] ||
  usermod -d "$R/vcenter/appliances" -s "$R/ssh/klshell" klconfig
chown klconfig: "$A"
for t in ed25519 rsa; do
  [ -f "$S/ssh_host_${t}_key" ] || ssh-keygen -q -t $t -N '' -f "$S/ssh_host_${t}_key"
done
cat >/etc/pam.d/svm-sshd <<PAM
auth required pam_exec.so expose_authtok quiet $SSH/klauth
account required pam_permit.so
session required pam_permit.so
password required pam_deny.so
PAM
for n in 1 2; do
  {
    for i in $(seq $((n * 10 + 11)) $((n * 10 + 20))); do echo "ListenAddress 127.0.0.$i:22"; done
    cat <<CFG
HostKey $S/ssh_host_ed25519_key
HostKey $S/ssh_host_rsa_key
PidFile $S/sshd$n.pid
UsePAM yes
PasswordAuthentication yes
KbdInteractiveAuthentication no
PermitRootLogin no
AllowUsers klconfig
LogLevel VERBOSE
SetEnv "OBLETRO_VCENTER_INVENTORY=$R/vcenter/$(basename "$INVENTORY")"
CFG
  } >"$S/sshd${n}_config"
  unshare --mount sh -c 'mount --bind "$1" "$2/ssh" && mount --bind "$3" "$2/vcenter" && exec "$4" -f "$5" -E "$6"' \
    sh "$SSH" "$R" "$(dirname "$INVENTORY")" "$SSHD" "$S/sshd${n}_config" "$S/sshd.log" || true
  for _ in $(seq 100); do [ -s "$S/sshd$n.pid" ] && break; sleep 0.1; done
  running $n || { echo "sshd did not start; $S/sshd.log ends with:" >&2; tail -n 20 "$S/sshd.log" >&2; exit 1; }
done
echo started
