#!/bin/bash
# Starts the wizard as a user runs it: builds it when needed, seeds the host state that Mono lacks,
# packs the appliance packages, starts the stand-ins (vCenter, the ESXi hosts, vShield Manager, VIMS
# and the package web server; the appliances' sshd) unless they run, and runs the program under Mono.
# Arguments are passed on (e.g. /srv:<address> /ssl:<port>).
set -e
cd "$(dirname "$0")"
EXE=src/EVVIVO.ObleTro.Gui/bin/Debug/net48/EVVIVO.ObleTro.Gui.exe
[ -f "$EXE" ] || dotnet build EVVIVO.ObleTro.sln -nologo -v q
scripts/seed-host-state.sh
stubs/svm/pack.sh var/svm/packages
export OBLETRO_VCENTER_INVENTORY="${OBLETRO_VCENTER_INVENTORY:-$PWD/var/vcenter/inventory.xml}"
scripts/start-standins.sh >/dev/null
scripts/start-appliances.sh >/dev/null
# Mono then reports the zone as UTC, which the program maps to the tz id it sends the appliances.
TZ=UTC MONO_IOMAP=all exec mono "$EXE" "$@"
