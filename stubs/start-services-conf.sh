#!/usr/bin/env bash
# Starts WizardServicesConf with its stand-ins under the current DISPLAY: copies the sample install
# folder (stubs/TrevioEvent2Mail) and the service table (stubs/ServiceControl/services.xml) to a
# work folder, writes HKLM\Software\Fenvenex\TrevioUtils into a Mono registry there (default value:
# the work folder; Lang: $UI_LANG, pt-BR unless set), starts the appliance stand-in on $PORT (4500)
# with its sample data, then the form.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
work=${WORK:-/tmp/wizard-services-conf}
port=${PORT:-4500}
dotnet build "$root/SocksArmor.slnx" -v q -nologo >/dev/null

rm -rf "$work"
mkdir -p "$work/registry/LocalMachine/software/fenvenex/trevioutils"
cp -r "$root/stubs/TrevioEvent2Mail" "$work/"
cp "$root/stubs/ServiceControl/services.xml" "$root/stubs/ApplianceStandIn/sample-data.xml" "$work/"
cat > "$work/registry/LocalMachine/software/fenvenex/trevioutils/values.xml" <<VALUES
<values>
<value name="" type="string">$work</value>
<value name="Lang" type="string">${UI_LANG:-pt-BR}</value>
</values>
VALUES

mono "$root/stubs/ApplianceStandIn/bin/Debug/net48/ApplianceStandIn.exe" "$port" "$work/sample-data.xml" &
appliance=$!
trap 'kill $appliance 2>/dev/null || true' EXIT
sleep 1

export MONO_REGISTRY_PATH="$work/registry" SERVICE_TABLE="$work/services.xml" MONO_IOMAP=all
# The form saves its configuration to the path of the file's URI without "file:///", which is
# relative: from / it is the file it was loaded from.
cd /
mono "$root/WizardServicesConf/bin/Debug/net48/WizardServicesConf.exe"
