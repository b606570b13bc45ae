#!/usr/bin/env bash
# Starts WizardADImport with its stand-ins under the current DISPLAY: the Active Directory
# stand-in (stubs/ldap, slapd on 127.0.0.1:3890, bind as cn=admin,dc=example,dc=test with
# password "secret") and the appliance stand-in on 127.0.0.1:4500 (user admin, password admin)
# over a fresh copy of its sample data in $WORK (/tmp/wizard-ad-import).
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
work=${WORK:-/tmp/wizard-ad-import}
dotnet build "$root/SocksArmor.slnx" -v q -nologo >/dev/null

mkdir -p "$work"
cp "$root/stubs/ApplianceStandIn/sample-data.xml" "$work/appliance.xml"
"$root/stubs/ldap/start-ldap.sh" 3890 "$work/ldap"
mono "$root/stubs/ApplianceStandIn/bin/Debug/net48/ApplianceStandIn.exe" 4500 "$work/appliance.xml" &
appliance=$!
trap 'kill $appliance "$(cat "$work/ldap/slapd.pid")" 2>/dev/null || true' EXIT
sleep 1

mono "$root/WizardADImport/bin/Debug/net48/WizardADImport.exe"
