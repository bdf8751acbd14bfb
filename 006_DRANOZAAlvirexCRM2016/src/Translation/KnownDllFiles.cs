/*
 * Maps CRM assembly file names to a KnownDllType and to a short table name used for Excel. The
 * table name is worked out by removing the "Microsoft.Crm." prefix and ".dll" ending. A fixed
 * static array of five entries backs the lookups by table name, by type or by file name. Each
 * lookup returns the first match, or null when none matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DRANOZA.Alvirex.CRM2016.Translation
{
    public class KnownDllFiles
    {
        /// <summary>
        /// Strings.dll
        /// </summary>
        public const string StringsTable = "Strings.dll";
        /// <summary>
        /// MetaData.dll
        /// </summary>
        public const string MetaDataTable = "MetaData.dll";
        /// <summary>
        ///  ObjectModel.dll
        /// </summary>
        public const string ObjectModelTable = "ObjectModel.dll";
        /// <summary>
        ///  Reporting.dll
        /// </summary>
        public const string ReportingTable = "Reporting.dll";
        /// <summary>
        /// Microsoft.Crm.Application.Components.Strings.dll
        /// </summary>
        public const string StringsDLLFileName = "Microsoft.Crm.Application.Components.Strings.dll";
        /// <summary>
        /// Microsoft.Crm.MetadataService.dll
        /// </summary>
        public const string MetaDataDLLFileName = "Microsoft.Crm.MetadataService.dll";
        /// <summary>
        /// Microsoft.Crm.ObjectModel.dll
        /// </summary>
        public const string ObjectModelDLLFileName = "Microsoft.Crm.ObjectModel.dll";
        /// <summary>
        /// Microsoft.Crm.Reporting.dll
        /// </summary>
        public const string ReportingDLLFileName = "Microsoft.Crm.Reporting.dll";

        /// <summary>
        /// Microsoft.Crm.Tools.ImportExportPublish.dll
        /// </summary>
        public const string ImportExportPublishDLLFileName = "Microsoft.Crm.Tools.ImportExportPublish.dll";
        /// <summary>
        /// ImportExportPublish
        /// </summary>
        public const string ImportExportPublishTable = "ImportExportPublish";


        /// <summary>
        /// Full assembly file name; ExcelTableName is derived from it on every read, so changing it
        /// changes the table name too.
        /// </summary>
        private string _FileName;

        public string FileName
        {
            get { return _FileName; }
            set { _FileName = value; }
        }



        private KnownDllType _TableType;
        public KnownDllType TableType
        {
            get { return _TableType; }
            set { _TableType = value; }
        }
        public string ExcelTableName
        {
            get
            {
                // Not stored, so it always follows the current FileName.
                return GetTableNameFromFileName(FileName);
            }
        }

        public KnownDllFiles(string fileName, KnownDllType type)
        {
            FileName = fileName;
            TableType = type;
        }
        /// <summary>
        /// Example: "Microsoft.Crm.MetadataService.dll" loses "Microsoft.Crm." to give
        /// "MetadataService.dll", then ".dll" to give "MetadataService". Null, empty or whitespace
        /// input comes back unchanged.
        /// </summary>
        public static string GetTableNameFromFileName(string fileName)
        {
            string result = fileName;
            if (!string.IsNullOrWhiteSpace(fileName))
            {
                string crm = "Microsoft.Crm.";
                // Matching ignores case, and only the first occurrence is removed, wherever it
                // sits in the name.
                int index = result.ToLowerInvariant().IndexOf(crm.ToLowerInvariant());
                result = index > -1 ? result.Remove(index, crm.Length) : result;

                index = result.ToLowerInvariant().IndexOf(".dll".ToLowerInvariant());
                result = index > -1 ? result.Remove(index, ".dll".Length) : result;
            }
            return result;
        }
        /// <summary>
        /// Each type appears once here, so GetByType finds at most one entry; the array order
        /// decides which entry wins if two entries ever share a table or file name.
        /// </summary>
        static KnownDllFiles[] _Map = new KnownDllFiles[]
        {
            new KnownDllFiles(KnownDllFiles.StringsDLLFileName,KnownDllType.Strings),
            new KnownDllFiles(KnownDllFiles.MetaDataDLLFileName,KnownDllType.MetaData),
            new KnownDllFiles(KnownDllFiles.ReportingDLLFileName,KnownDllType.Reporting),
            new KnownDllFiles(KnownDllFiles.ObjectModelDLLFileName,KnownDllType.ObjectModel),
            new KnownDllFiles(KnownDllFiles.ImportExportPublishDLLFileName,KnownDllType.ImportExport)
        };
        public static List<KnownDllFiles> Map
        {
            get
            {
                // Returns a new list, so adding or removing items leaves the lookup table
                // unchanged, though the entries themselves are shared.
                return _Map.ToList();
            }
        }
        public static KnownDllFiles GetByTableName(string tableName)
        {
            // Compares ignoring case, so "reporting" finds the Microsoft.Crm.Reporting.dll entry;
            // a null tableName throws on ToLowerInvariant.
            return _Map.Where(x => x.ExcelTableName.ToLowerInvariant() == tableName.ToLowerInvariant()).FirstOrDefault();
        }
        public static KnownDllFiles GetByType(KnownDllType type)
        {
            return _Map.Where(x => x.TableType == type).FirstOrDefault();
        }
        public static KnownDllFiles GetByFileName(string fileName)
        {
            // Expects the full name with prefix and extension, compared ignoring case.
            return _Map.Where(x => x.FileName.ToLowerInvariant() == fileName.ToLowerInvariant()).FirstOrDefault();
        }
    }
}
