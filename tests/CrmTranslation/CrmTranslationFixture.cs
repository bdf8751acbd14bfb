using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using DRANOZA.Alvirex.CRM2016.Translation.XLLangPacks;
using Stubs.CrmServer;

namespace DRANOZA.Parnian.Tests.CrmTranslation
{
    /// <summary>
    /// The CRM server for the translation jobs: the stand-in, its install folder with the five
    /// invariant (1033) resource assemblies the export reads, and the CRM console's command line.
    /// </summary>
    public static class CrmTranslationFixture
    {
        public const string ServerUrl = "http://crm-standin/";
        public const string AccountId = "70816501-edb9-4740-a16c-6a5efbc05d84";
        static string root;

        /// <summary>The five product assemblies, each with a few invariant strings.</summary>
        static readonly Dictionary<string, string[]> Assemblies = new Dictionary<string, string[]>
        {
            { "Microsoft.Crm.Application.Components.Strings", new[] { "Web.Save", "Save", "Web.Refresh", "Refresh" } },
            { "Microsoft.Crm.MetadataService", new[] { "Metadata.Entity", "Entity" } },
            { "Microsoft.Crm.ObjectModel", new[] { "ObjectModel.Record", "Record" } },
            { "Microsoft.Crm.Reporting", new[] { "Reporting.Report", "Report" } },
            { "Microsoft.Crm.Tools.ImportExportPublish", new[] { "Import.Publish", "Publish" } },
        };

        /// <summary>
        /// The CRM layout the CRM console tests use (stubs/CrmServer/crm-layout.sh), with the five
        /// invariant resource assemblies added to its 1033 language pack.
        /// </summary>
        public static string Root
        {
            get
            {
                if (root == null)
                {
                    Crm.CrmProgram.Execute("help");
                    // The bin folder as the program names it ("<lcid>\\bin"), which is one folder name under Mono.
                    string bin = Path.Combine(Crm.CrmProgram.Root, "LangPacks", "1033\\bin");
                    Directory.CreateDirectory(bin);
                    foreach (var a in Assemblies)
                        WriteResourceAssembly(bin, a.Key, a.Value);
                    root = Crm.CrmProgram.Root;
                }
                return root;
            }
        }

        /// <summary>A satellite-less resource assembly with one .resources table, as the CRM product DLLs are.</summary>
        static void WriteResourceAssembly(string folder, string name, string[] keysAndValues)
        {
            var builder = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(name), AssemblyBuilderAccess.Save, folder);
            var module = builder.DefineDynamicModule(name, name + ".dll");
            var resources = module.DefineResource(name + ".resources", "");
            for (int i = 0; i < keysAndValues.Length; i += 2)
                resources.AddResource(keysAndValues[i], keysAndValues[i + 1]);
            builder.Save(name + ".dll");
        }

        /// <summary>A new organization of the stand-in holding the given labels ("entity|id|column" → English).</summary>
        public static OrganizationState NewOrganization(IDictionary<string, string> englishLabels, params int[] provisioned)
        {
            Directory.CreateDirectory(Root);
            var server = CrmServerStandIn.Current;
            var org = server.AddOrganization("org" + Guid.NewGuid().ToString("N").Substring(0, 8));
            foreach (var l in englishLabels)
                org.Labels[l.Key] = new Dictionary<int, string> { { 1033, l.Value } };
            foreach (var lcid in provisioned)
                org.Provisioned.Add(lcid);
            server.Save();
            return org;
        }

        /// <summary>Runs one command line the way the CRM console does and returns what it printed.</summary>
        public static string Run(string commandLine)
        {
            return Crm.CrmProgram.Execute(commandLine);
        }

        public static ExcelXmlFile ReadArchive(string zipFile)
        {
            var xl = new TranslationZipFile(zipFile).GetByName("CrmTranslations.xml");
            var file = new ExcelXmlFile();
            file.Load(xl.GetContentString());
            return file;
        }
    }
}
