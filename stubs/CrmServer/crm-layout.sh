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
mkdir -p "$root/LangPacks/1033/OfficeDocumentTemplates"   # the templates list DeployFiles renames for 1065
echo '<DocumentTemplates><DocumentTemplate Name="Account Summary" FileName="Account Summary-1033-.xlsx" /></DocumentTemplates>' > "$root/LangPacks/1033/OfficeDocumentTemplates/DocumentTemplatesNames.xml"
for lang in 1033 1065; do
  for e in account:70816501-edb9-4740-a16c-6a5efbc05d84:Account:Accounts contact:608861bc-50a4-4c5f-a02c-21fe1943e2cf:Contact:Contacts; do
    IFS=: read -r name id label plural <<<"$e"
    attr=""; [ "$name" = account ] && attr='<attribute PhysicalName="name"><AttributeId>a1965545-44bc-4b7b-b1ae-93074d0e3f2a</AttributeId><displaynames><displayname description="Account Name" languagecode="1033" /></displaynames></attribute>'
    cat > "$root/LangPacks/$lang/sql/8/Metadata/xml/$name.xml" <<XML
<entity Name="$name"><EntityId>$id</EntityId><LocalizedNames><LocalizedName description="$label" languagecode="1033" /></LocalizedNames><LocalizedCollectionNames><LocalizedCollectionName description="$plural" languagecode="1033" /></LocalizedCollectionNames><displaynames><displayname description="$label" languagecode="1033" /></displaynames><attributes>$attr</attributes></entity>
XML
  done
done
# The server's five resource assemblies (server\bin) that the language-pack tools copy into LangPacks\1033\bin.
mkdir -p "$root/server/bin"
csharp -e "foreach (var a in new[] { \"Microsoft.Crm.Application.Components.Strings|Web.Save|Save|Web.Refresh|Refresh\", \"Microsoft.Crm.MetadataService|Metadata.Entity|Entity\",
  \"Microsoft.Crm.ObjectModel|ObjectModel.Record|Record\", \"Microsoft.Crm.Reporting|Reporting.Report|Report\", \"Microsoft.Crm.Tools.ImportExportPublish|Import.Publish|Publish\" }) {
  var p = a.Split('|'); var b = System.AppDomain.CurrentDomain.DefineDynamicAssembly(new System.Reflection.AssemblyName(p[0]), System.Reflection.Emit.AssemblyBuilderAccess.Save, \"$root/server/bin\");
  var r = b.DefineDynamicModule(p[0], p[0] + \".dll\").DefineResource(p[0] + \".resources\", \"\");
  for (int i = 1; i < p.Length; i += 2) r.AddResource(p[i], p[i + 1]); b.Save(p[0] + \".dll\"); }"
# Two web resources in English and Arabic (the Persian ones are copied from them), one a .resx.
resx=$(printf '<?xml version="1.0" encoding="utf-8"?><root><data name="Save" xml:space="preserve"><value>Save</value></data></root>' | base64 -w0)
js=$(printf 'var labels = { save: "Save" };' | base64 -w0)
wr() { echo "<Entity Name=\"webresource\" Id=\"$1\"><Attribute Name=\"webresourceid\" Type=\"Guid\">$1</Attribute><Attribute Name=\"name\" Type=\"String\">$2</Attribute><Attribute Name=\"displayname\" Type=\"String\">$2</Attribute><Attribute Name=\"languagecode\" Type=\"Int32\">$3</Attribute><Attribute Name=\"webresourcetype\" Type=\"OptionSetValue\">$4</Attribute><Attribute Name=\"content\" Type=\"String\">$5</Attribute></Entity>"; }
# The organization's labels in its base language (entity|object id|column), as ExportTranslation lists them.
lb() { echo "<Label Key=\"$1|$2|$3\"><Text Lcid=\"1033\">$4</Text></Label>"; }
cat > "$root/CrmServerStandIn.xml" <<XML
<CrmServer><Organization Name="$org" Provisioned="1033">
$(wr 5b1b6c1e-0d2a-4a53-9a61-1f0c33000001 Main_system_library.1033.resx 1033 12 "$resx")
$(wr 5b1b6c1e-0d2a-4a53-9a61-1f0c33000002 new_/scripts/labels.1033.js 1033 3 "$js")
$(wr 5b1b6c1e-0d2a-4a53-9a61-1f0c33000003 new_/scripts/labels.1025.js 1025 3 "$js")
$(lb account 70816501-edb9-4740-a16c-6a5efbc05d84 DisplayName Account)
$(lb account 70816501-edb9-4740-a16c-6a5efbc05d84 LocalizedCollectionName Accounts)
$(lb attribute a1965545-44bc-4b7b-b1ae-93074d0e3f2a DisplayName "Account Name")
$(lb contact 608861bc-50a4-4c5f-a02c-21fe1943e2cf DisplayName Contact)
$(lb contact 608861bc-50a4-4c5f-a02c-21fe1943e2cf LocalizedCollectionName Contacts)
</Organization></CrmServer>
XML
csharp -e "var k = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64).CreateSubKey(@\"Software\\Microsoft\\MSCRM\");
k.SetValue(\"CRM_Server_InstallDir\", \"$root\"); k.SetValue(\"WebSitePath\", \"$web\"); k.SetValue(\"ServerUrl\", \"http://crm-standin/\");
k.SetValue(\"CRM_Server_Version\", \"8.2.0.749\"); k.SetValue(\"CRM_Server_Serviceability_Version\", \"8.2.0.749\");
k.SetValue(\"configdb\", \"Data Source=localhost;Initial Catalog=MSCRM_CONFIG;Integrated Security=SSPI\");
var l = k.CreateSubKey(@\"LangPacks\\1033\"); l.SetValue(\"CRM_LangPack_Version\", \"8.2.0.749\"); l.Close(); k.Close();"
echo "CRM layout in $root, organization '$org', server URL http://crm-standin/"
