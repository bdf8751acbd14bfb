#!/usr/bin/env bash
# Lays out a small CRM 2016 server installation for the CRM console under Mono: the folders and
# scripts the module patches, a 1033 language pack, the registry values under
# HKLM\Software\Microsoft\MSCRM (Mono's registry) and the CRM server stand-in's state with one
# organization. Usage: bash stubs/CrmServer/crm-layout.sh [root=/tmp/crm] [organization=myorg]
set -euo pipefail
root="${1:-/tmp/crm}"; org="${2:-myorg}"
web="$root/CRMWeb"
mkdir -p "$web/_static/_controls/datetime" "$web/_static/_common/scripts" "$web/_static/_grid" \
         "$web/uclient/scripts/es5" "$root/LangPacks/1033/sql/8/Metadata/xml" "$root/LangPacks/1065/sql/8/Metadata/xml"
echo 'function formatDate(d) { return d.toLocaleDateString(); }' > "$web/_static/_controls/datetime/date.js"
echo 'var presenceEnabled = true;' > "$web/_static/_common/scripts/presence.js"
echo 'var wallControl = {};' > "$web/_static/_common/scripts/wall.control.js"
echo 'var gridActions = {};' > "$web/_static/_grid/action.js"
for f in legacy.js app.js es5/app.js; do echo 'var rtlLanguages = [1037,1025];' > "$web/uclient/scripts/$f"; done
for lang in 1033 1065; do
  for e in account:70816501-edb9-4740-a16c-6a5efbc05d84:Account contact:608861bc-50a4-4c5f-a02c-21fe1943e2cf:Contact; do
    IFS=: read -r name id label <<<"$e"
    cat > "$root/LangPacks/$lang/sql/8/Metadata/xml/$name.xml" <<XML
<entity Name="$name"><EntityId>$id</EntityId><LocalizedNames><LocalizedName description="$label" languagecode="1033" /></LocalizedNames><attributes /></entity>
XML
  done
done
cat > "$root/CrmServerStandIn.xml" <<XML
<CrmServer><Organization Name="$org" Provisioned="1033" /></CrmServer>
XML
csharp -e "var k = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64).CreateSubKey(@\"Software\\Microsoft\\MSCRM\");
k.SetValue(\"CRM_Server_InstallDir\", \"$root\"); k.SetValue(\"WebSitePath\", \"$web\"); k.SetValue(\"ServerUrl\", \"http://crm-standin/\");
k.SetValue(\"CRM_Server_Version\", \"8.2.0.749\"); k.SetValue(\"CRM_Server_Serviceability_Version\", \"8.2.0.749\");
k.SetValue(\"configdb\", \"Data Source=localhost;Initial Catalog=MSCRM_CONFIG;Integrated Security=SSPI\"); k.Close();"
echo "CRM layout in $root, organization '$org', server URL http://crm-standin/"
