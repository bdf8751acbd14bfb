/*
 * Builds and deploys Farsi versions of JavaScript resource scripts. The resource table is filled
 * from a locale's script. For profilebrowserscriptres.js and sp.res.js a character scanner reads
 * one object literal; other files go through a parser chosen from their content. Building either
 * swaps field values inside a fresh parse of the en-US script or writes the whole object literal
 * again from the table, and the output is then parsed by JSUtils so its errors are logged. One
 * parser per instance is cached in _parser, filled lazily from this file's own content and cleared
 * by FreeMemory or a refresh.
 */
using DRANOZA.Alvirex.ServiceContext;
using DRANOZA.Alvirex.SharePoint.Localization.Helpers;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace DRANOZA.Alvirex.SharePoint.Localization
{
    internal class JsLocalizationFile : LocalizationFile
    {
        /// <summary>
        /// Cached parse of this file's content for its current locale. GetParser fills it on first
        /// use and FreeMemory clears it, so IsNextJs, IsSPClient and FillResourceTable0 all see the
        /// same parse until a refresh.
        /// </summary>
        IJsParser _parser = null;



        /// <summary>
        /// Rereads the en-US file each time with GetContent(true) and returns a new parser that is
        /// never stored in _parser. Values Build1 sets on it therefore never reach the cached parse
        /// of this file.
        /// </summary>
        private IJsParser GetInvariantParser(bool refresh = false)
        {
            var invariantFile = GetLocaleFile("en-US");
            return CreateParser(invariantFile.GetContent(true));
        }

        /// <summary>
        /// Picks the parser from the text itself, tested in this order. Any occurrence of "WEBPACK"
        /// gives SPClientJsParser, which also receives FileName. Otherwise text beginning with
        /// "define" gives NextJsParser, and everything else gets JsParser. Because the WEBPACK test
        /// runs first, a module that starts with "define" but contains that marker is handled as
        /// SPClient. Line endings are normalized before both the tests and the parse.
        /// </summary>
        private IJsParser CreateParser(string content)
        {
            content = content.NormalizeEOL();
            if (content != null && content.Contains("WEBPACK"))
                return new SPClientJsParser(content, this.FileName);
            else if (content != null && JSUtils.StartsWith(content, "define"))
                return new NextJsParser(content);
            else
                return new JsParser(content);

        }

        private IJsParser GetParser_deprecated(string content = null, string locale = null, bool refresh = false)
        {
            var invariantFile = GetLocaleFile(locale);
            var invariantContent = invariantFile.GetContent();


            if (_parser == null || refresh)
            {
                content = content ?? this.GetContent_deprecated(locale, refresh: true);

                _parser = CreateParser(content);
            }


            return _parser;
        }


        /// <summary>
        /// Returns the cached parser, building it from GetContent(refresh) when none exists or when
        /// refresh is true. With refresh the content is reread and the previous parse is replaced,
        /// along with any field values that were set on it.
        /// </summary>
        private IJsParser GetParser(bool refresh = false)
        {


            if (_parser == null || refresh)
            {
                var invariantContent = this.GetContent(refresh);

                _parser = CreateParser(invariantContent);
            }


            return _parser;
        }





        /// <summary>
        /// First checks the Farsi input as it stands. If that fails and TryFix is set, the
        /// invariant input is copied over the Farsi input, reread with a refresh and checked again.
        /// The second result is returned, and whatever Farsi text the file held is gone.
        /// </summary>
        public override bool Verify(bool TryFix = true)
        {
            var result = DoVerify(null);



            if (!result && TryFix)
            {
                var fa = this.GetInputPath(LocalizationByService.LANG_DEFAULT_FARSI);
                var inv = this.GetInputPath("invariant");
                File.Copy(inv, fa, overwrite: true);


                var ss = GetLocaleFile(LocalizationByService.LANG_DEFAULT_FARSI).GetContent(true);
                result = DoVerify(ss);

            }

            return result;
        }


        /// <summary>
        /// Parses the given script with JSUtils and returns the parser's verdict. A null, empty or
        /// whitespace source falls back to the default Farsi locale content. With fullLog every
        /// reported item is logged, warnings too, all through ErrorFormat; otherwise only the last
        /// item marked IsError is logged. Messages name the output file even when the checked text
        /// came from an input file.
        /// </summary>
        public bool DoVerify(string source, bool fullLog = false)
        {
            var result = false;
            JSUtils jsUtils = new JSUtils();

            source = String.IsNullOrWhiteSpace(source) ? GetLocaleFile(LocalizationByService.LANG_DEFAULT_FARSI).GetContent() : source;
            result = jsUtils.Parse(source, "JS1273,JS1281");

            

            if (fullLog)
            {

                foreach (var err in jsUtils.Errors)
                {
                    if (err.IsError)
                        log.ErrorFormat("Error in js output File:{0}, Message:{1}", Path.GetFileName(this.GetOutputPath()), err.ToString());
                    else
                        log.ErrorFormat("Warning in js output File:{0}, Message:{1}", Path.GetFileName(this.GetOutputPath()), err.ToString());
                }
            }
            else
            {
                var lastError = jsUtils.GetErrors().LastOrDefault(x => x.IsError);
                if (lastError != null)
                {
                    log.ErrorFormat("Error in js output File:{0}, Message:{1}", Path.GetFileName(this.GetOutputPath()), lastError.ToString());
                }
            }

            return result;


        }

        /// <summary>
        /// Copies the built Farsi output into the 64-bit Program Files folder at the same relative
        /// place. For a source "D:\build\Program Files\Common Files\x\fa-ir\a.js", the tail from
        /// the last "program files" is "Program Files\Common Files\x\fa-ir\a.js". Removing "Program
        /// Files" leaves "\Common Files\x\fa-ir\a.js", which is appended to the folder. Success
        /// means the primary copy reads back equal to the source; any exception is logged and
        /// yields false.
        /// </summary>
        protected override bool DoDeploy(LocalizationBuildOptions options)
        {

            try
            {
                var src = GetOutputPath(LocalizationByService.LANG_DEFAULT_FARSI, options);
                var destFolder = SharePointModuleUtility.Instance.GetProgramFilesFolder64();
                // A source path without "program files" makes LastIndexOf return -1, and
                // Substring(-1) then throws into the catch, so the deploy returns false.
                var dest = destFolder + Methods.CaseInsensitiveReplace(src.Substring(src.ToLowerInvariant().LastIndexOf("program files")), "Program Files", "");

                File.Copy(src, dest, true);


                // The extra copies are not checked by the comparison below. Only the primary
                // destination is compared.
                if (dest.ToLower().Contains("odspnext"))
                {
                    // The "\fa-ir\" segment is matched without regard to case, so odspnext targets
                    // also get a copy under a "\fa\" folder, and spclient targets one under
                    // "\default\".
                    File.Copy(src, Methods.CaseInsensitiveReplace(dest, "\\fa-ir\\", "\\fa\\"), true);
                }

                if (dest.ToLower().Contains("spclient"))
                {
                    File.Copy(src, Methods.CaseInsensitiveReplace(dest, "\\fa-ir\\", "\\default\\"), true);
                }


                var copySucceeded = File.ReadAllText(dest) == File.ReadAllText(src);
                if (copySucceeded)
                {
                    log.InfoFormat("File Successfully Deployed: '{0}'", dest);
                }

                return copySucceeded;
            }
            catch (Exception ex)
            {
                log.ErrorFormat("An error occured while trying to deploy {0}. Error: {1}", FileName, ex.Message);
            }



            return false;


        }

        /// <summary>
        /// Chooses the build by the invariant file's name. profilebrowserscriptres.js and
        /// sp.res.js, matched without regard to case, are written whole from the resource table
        /// under SpsClient or SP; any other file is rebuilt by editing the en-US script. The output
        /// is then verified only to log its errors, and the success message is logged whatever the
        /// build returned.
        /// </summary>
        protected override bool DoBuild(LocalizationBuildOptions options)
        {
            bool result = false;

            var fileName = Path.GetFileName(this.InvariantFileName);
            switch (fileName.ToLowerInvariant())
            {
                case "profilebrowserscriptres.js":
                    result = Build2(options, "SpsClient");
                    break;
                case "sp.res.js":
                    result = Build2(options, "SP");
                    break;
                default:
                    result = Build1(options);
                    break;
            }

            // GetOutputPath() with no arguments resolves with a null language code and the
            // instance Options. File.ReadAllText throws out of DoBuild if nothing exists at that
            // path.
            DoVerify(File.ReadAllText(GetOutputPath()));
            log.InfoFormat("JsFile successfully built. Name:{0}", Name);

            return result;
        }

        /// <summary>
        /// Makes a readable copy by inserting CRLF after each semicolon that lies outside a string
        /// literal, leaving every other character as it is. A double quote toggles the
        /// double-quoted state unless a single-quoted string is open or a backslash precedes it. A
        /// single quote toggles the single-quoted state unless a double-quoted string is open.
        /// Example: a="x;y";b=1; becomes a="x;y"; then a line break, then b=1; and a final line
        /// break.
        /// </summary>
        private static string ToDebugContent(string content)
        {
            StringBuilder result = new StringBuilder();
            bool isString1 = false;
            bool isString2 = false;

            for (int i = 0; i < content.Length; i++)
            {
                char ch = content[i];
                switch (ch)
                {
                    case '\"':
                        if (!isString1 && (i == 0 || content[i - 1] != '\\'))
                        {
                            isString2 = !isString2;
                        }
                        result.Append(ch);
                        break;
                    case '\'':
                        if (!isString2)
                        {
                            isString1 = !isString1;
                        }
                        result.Append(ch);
                        break;
                    case ';':
                        result.Append(ch);
                        if (!isString1 && !isString2)
                        {
                            result.Append("\r\n");
                        }
                        break;
                    default:
                        result.Append(ch);
                        break;
                }
            }

            return result.ToString();
        }

        /// <summary>
        /// Both checks compare the exact runtime type of the cached parser, so a subclass of either
        /// parser type would not match. Calling either one builds and caches the parser if none
        /// exists yet.
        /// </summary>
        private bool IsNextJs()
        {
            return GetParser() != null && GetParser().GetType() == typeof(NextJsParser);
        }
        private bool IsSPClient()
        {
            return GetParser() != null && GetParser().GetType() == typeof(SPClientJsParser);
        }


        /// <summary>
        /// Returns the text unchanged when this file parses as NextJs or SPClient. For plain
        /// JsParser files, say "hi" becomes say \"hi\".
        /// </summary>
        protected string EncodeJsString(string str)
        {
            if (IsNextJs() || IsSPClient())
                return str;
            else
            {
                // A quote the parser already holds escaped (\") is kept; only a bare quote is escaped.
                var result = Regex.Replace(str, "(?<!\\\\)\"", "\\\"");
                return result;
            }

        }


        /// <summary>
        /// Builds the Farsi output from a fresh parse of the en-US script. Each class and field
        /// found there is looked up in the resource table by this file's Name, the class and the
        /// field, and an entry's FarsiOrEnglish value replaces the field value. Fields without an
        /// entry keep their en-US text and are logged as warnings, and a failure on one field is
        /// logged before the loop moves on. Returns true once the files are written; a failure
        /// outside the per-field handling is logged and returns false.
        /// </summary>
        private bool Build1(LocalizationBuildOptions options)
        {
            bool result = false;

            var invariantParser = GetInvariantParser(true);


            var outPath = GetOutputPath(LocalizationByService.LANG_DEFAULT_FARSI, options);
            var resourceTable = GetResourceTable();

            try
            {
                foreach (var className in invariantParser.GetClassNames())
                {
                    foreach (var fieldName in invariantParser.GetFieldNames(className))
                    {
                        try
                        {
                            var resField = resourceTable.GetEntry(this.Name, className, fieldName);
                            if (resField != null)
                            {

                                // NextJs and SPClient parses take the value as stored. The plain
                                // JsParser path routes it through EncodeJsString so that bare
                                // double quotes inside it are escaped.
                                if (invariantParser.GetType() == typeof(NextJsParser) || invariantParser.GetType() == typeof(SPClientJsParser))
                                {
                                    invariantParser.SetFieldValue(className, fieldName, resField.FarsiOrEnglish);
                                }
                                else
                                {
                                    invariantParser.SetFieldValue(className, fieldName, EncodeJsString(resField.FarsiOrEnglish));
                                }

                            }
                            else
                            {
                                log.WarnFormat("Field Not Found. It would be default to invariant version. File: {0}, Class: {1}, Feild: {2}", Name, className, fieldName);

                            }
                        }
                        catch (Exception ex)
                        {
                            log.ErrorFormat("An error occured while trying to replace a resource field. File: {0}, Class: {1}, Field: {2}, Error: {3}", Name, className, fieldName, ex.Message);
                        }
                    }
                }


                // The edited script is kept here so the debug copy is made from exactly the text
                // written to the main output.
                var jsResource = invariantParser.Content;


                if (File.Exists(outPath))
                    File.Delete(outPath);

                // Any old output is deleted first, and the script is written with
                // File.WriteAllText's default UTF-8 encoding.
                File.WriteAllText(outPath, invariantParser.Content);

                // A debug companion is written only when the en-US input has one. ".js" is
                // replaced without regard to case, so "...\strings.js" is probed as
                // "...\strings.debug.js", and the matching output name receives the line-broken
                // content as UTF-16.
                var debugContentInvariant = Methods.CaseInsensitiveReplace(GetInputPath("en-Us"), ".js", ".debug.js");
                if (File.Exists(debugContentInvariant))
                {
                    var s2 = ToDebugContent(jsResource);
                    var mmm = Methods.CaseInsensitiveReplace(outPath, ".js", ".debug.js");

                    File.WriteAllText(mmm, s2, Encoding.Unicode);
                }






                result = true;



            }
            catch (Exception ex)
            {

                log.ErrorFormat("An error occured while trying to 'Build Resouce Js. FileName: {0}. Error: {1}", outPath, ex.Message);

            }
            return result;
        }

        /// <summary>
        /// Writes a whole object-literal resource script from every entry in the resource table
        /// instead of editing an existing script. For className "SP" and one entry a with value x,
        /// the text is _EnsureJSNamespace("SP");SP.Res={a:"x",}; followed by the Sys
        /// notifyScriptLoaded call. Each pair ends with a comma. Values go between double quotes as
        /// stored, without EncodeJsString, and the file is written as UTF-16. An unknown class name
        /// throws, which the catch turns into a logged error and false.
        /// </summary>
        private bool Build2(LocalizationBuildOptions options, string className)
        {
            bool result = false;

            var outPath = GetOutputPath(LocalizationByService.LANG_DEFAULT_FARSI, options);
            var resourceTable = GetResourceTable();

            try
            {
                StringBuilder builder = new StringBuilder();
                switch (className)
                {
                    case "SpsClient":
                        builder.Append("_EnsureJSNamespace(\"SpsClient\");SpsClient.ScriptResources={");
                        break;
                    case "SP":
                        builder.Append("_EnsureJSNamespace(\"SP\");SP.Res={");
                        break;
                    default:
                        throw new InvalidOperationException($"Invalid className: {className}");
                }
                foreach (var entry in resourceTable.Entries)
                {
                    builder.AppendFormat("{0}:\"{1}\",", entry.Name, entry.FarsiOrEnglish);
                }
                builder.Append("};typeof Sys!=\"undefined\" && Sys && Sys.Application&&Sys.Application.notifyScriptLoaded()");

                if (File.Exists(outPath))
                    File.Delete(outPath);

                File.WriteAllText(outPath, builder.ToString(), Encoding.Unicode);
                result = true;



            }
            catch (Exception)
            {

                log.ErrorFormat("An error occured while tring to Build :{0}", Name);

            }
            return result;
        }






        private bool Build0(LocalizationBuildOptions options)
        {
            bool result = false;
            options = options ?? SimpleConfiguration<LocalizationBuildOptions>.Current;


            var targetFile = GetOutputPath(LocalizationByService.LANG_DEFAULT_FARSI, options);
            var sourceFile = GetInputPath("en-Us");
            try
            {

                if (FileType == LocalizationFileTypes.JsDebugStrinResource)
                {
                    return result;
                }

                var sourceFileContent = GetContent_deprecated();

                bool minify = Name.ToLowerInvariant().Contains(".debug");

                string strBuilder = "\r\n";
                var header = GetJsStringClassName();
                string result2 = "";
                if (!string.IsNullOrWhiteSpace(header))
                {
                    result2 = "Type.registerNamespace(\"Strings\"); {0}=function {1}(){};{0}.registerClass(\"{0}\");".Replace("{0}", header).Replace("{1}", header.Replace(".", "_"));
                    if (minify) result2.Replace(";", ";\r\n");
                    result2 += strBuilder;
                }
                else
                {
                    throw new NotSupportedException();
                }

                foreach (var entry in GetResourceTable().Entries)
                {
                    result2 += string.Format("{0}.{1} = \"{2}\";{3}", header, entry.Name, entry.FarsiTranslation, strBuilder);
                }

                if (File.Exists(targetFile))
                    File.Delete(targetFile);

                File.WriteAllText(targetFile, result2, Encoding.UTF8);
                File.WriteAllText(targetFile.Replace(".js", ".debug.js"), result2, Encoding.UTF8);

                result = true;
                log.InfoFormat("Js Resource Successfully Built: {0}", targetFile);


            }
            catch (Exception ex)
            {

                log.ErrorFormat("An error occured while tryinh to build js resource file: '{0}'. Error : '{1}'", targetFile, ex);

            }
            return result;
        }









        private string GetClassName(string content)
        {
            var classNameStarIndex = content.Replace("= \"", "=\"");
            var classNameStopIndex = classNameStarIndex.IndexOf("=\"");
            var firstIndex = classNameStarIndex.LastIndexOf(";", classNameStopIndex);
            var lastIndex = classNameStarIndex.IndexOf(";", classNameStopIndex);
            var u = classNameStarIndex.Substring(firstIndex + 1, lastIndex - firstIndex - 1);
            var e = u.Split('=')[0];
            var result = e.Substring(0, e.LastIndexOf("."));
            return result;
        }


        public override string GetInputPath(string localeName)
        {
            var result = base.GetInputPath(localeName);

            return result;
        }


        /// <summary>
        /// Reads the en-US, LANG_PRS_INVARIANT, LANG_DEFAULT_FARSI and LANG_FARSI_15 versions of
        /// the SpsClient script, each reread with a refresh. Each value is written into the
        /// matching property of the entry GetEntry returns: English, Dari, Farsi_InPlace or
        /// Farsi_15. Pairs for which GetEntry returns null are skipped, and an error in one locale
        /// file is logged before the next file is read.
        /// </summary>
        protected bool LoadResourceTable_profilebrowserscriptres()
        {
            bool result = false;

            var locales = new string[] { "en-US", LocalizationByService.LANG_PRS_INVARIANT, LocalizationByService.LANG_DEFAULT_FARSI, LocalizationByService.LANG_FARSI_15 };
            foreach (var locale in locales)
            {

                var filePath = GetInputPath(locale);
                try
                {
                    var content = GetContent_deprecated(locale, refresh: true);
                    string className = "SpsClient";
                    var totalEntries = 0;

                    // Only the text between the first '{' and the last '}' is scanned. Outside
                    // quotes, spaces and colons are dropped and any other character extends the
                    // key; inside quotes every character goes to the value. A pair is applied only
                    // when a comma outside quotes is met, so a last pair with no comma before '}'
                    // is not applied. Example: {a:"x",b:"y z",} gives a = x and b = y z.
                    var startingIndex = content.IndexOf("{") + 1;
                    var endingIndex = content.LastIndexOf("}");

                    bool isString = false;
                    var value = "";
                    var key = "";
                    for (var i = startingIndex; i < endingIndex; i++)
                    {
                        var c = content[i];
                        switch (c)
                        {
                            case '"':
                                isString = !isString;
                                break;
                            case ',':
                                if (isString)
                                {
                                    value += c;
                                }
                                else
                                {
                                    var entry = _table.GetEntry(Name, className, key, locale != LocalizationByService.LANG_FARSI_15);
                                    if (entry != null)
                                    {
                                        switch (locale)
                                        {
                                            case "en":
                                            case "en-US":
                                                entry.English = value;
                                                break;
                                            case "prs":
                                            case LocalizationByService.LANG_PRS_INVARIANT:
                                                entry.Dari = System.Text.RegularExpressions.Regex.Unescape(value);
                                                break;
                                            case "fa":
                                            case LocalizationByService.LANG_DEFAULT_FARSI:
                                                entry.Farsi_InPlace = value;
                                                break;
                                            case LocalizationByService.LANG_FARSI_15:
                                                entry.Farsi_15 = value;
                                                break;
                                            default:
                                                throw new InvalidOperationException("Invalid/Uknown Culture.");

                                        }
                                    }


                                    key = "";
                                    value = "";
                                }


                                break;
                            case ' ':
                            case ':':
                                if (isString)
                                {
                                    value += c;
                                }


                                break;
                            default:
                                if (isString)
                                {
                                    value += c;
                                }
                                else
                                {
                                    key += c;
                                }

                                break;
                        }

                    }

                    LocalizationFile.log.DebugFormat("JsResource file successfully loaded. File: '{0}', Entries: '{1}'", filePath, totalEntries);
                }
                catch (Exception ex)
                {
                    LocalizationFile.log.ErrorFormat("An error occured while trying to load 'Js Resource'. File: {0}, Error: {1}", filePath, ex.Message);
                }

            }




            LocalizationFile.log.InfoFormat("JsResource file successfully loaded. File: '{0}', Entries: '{1}'", Name, _table.Entries.Count);

            return result;
        }

        /// <summary>
        /// A null buildOpions falls back to this file's Options before the base class resolves the
        /// path, so callers that pass nothing, such as DoBuild's verification, still get the
        /// instance's settings.
        /// </summary>
        public override string GetOutputPath(string langCode = null, LocalizationBuildOptions buildOpions = null)
        {

            buildOpions = buildOpions ?? Options;

            var result = base.GetOutputPath(langCode, buildOpions);
            return result;
        }

        /// <summary>
        /// Runs JsParser over a fixed snippet of two Strings.STS assignments. It reads the first
        /// class and field, then sets that field and a field of Strings.LHPServer, a class absent
        /// from the snippet. Nothing is returned or asserted, and the results stay in locals.
        /// </summary>
        public override void Test()
        {
            var content = "Strings.STS.L_SPClientFormSubmitDuplicateFile = \"There's already a file with that name.  Please pick another.\"; Strings.STS.L_DesignBuilderToolsDefaultFontSchemeTitle = \"Default\";";



            JsParser jp = new JsParser(content);
            var classs = jp.GetClassNames();
            var clss0 = classs[0];
            var fild = jp.GetFieldNames(clss0)[0];
            var val = jp.GetFieldValue(clss0, fild);
            jp.SetFieldValue(clss0, fild, "newValue");
            jp.SetFieldValue("Strings.LHPServer", "L_IEOnlyFeature_Text", "newValueEx");



        }


        /// <summary>
        /// Uses the same dispatch as DoBuild. The two object-literal files, matched by invariant
        /// file name without regard to case, go through the character scanner with class SpsClient
        /// or SP. Every other file is read through the cached parser.
        /// </summary>
        protected override void FillResourceTable(ILocaliztionTable table)
        {
            var fileName = System.IO.Path.GetFileName(this.InvariantFileName);
            switch (fileName.ToLowerInvariant())
            {
                case "profilebrowserscriptres.js":
                    FillResourceTable1(table, "SpsClient");
                    return;
                case "sp.res.js":
                    FillResourceTable1(table, "SP");
                    return;
            }

            this.FillResourceTable0(table);
        }


        /// <summary>
        /// Adds one entry for every class and field the cached parser finds, under this file's Name
        /// and current Locale, with the value as the parser returns it. An exception stops the
        /// remaining fields and is logged instead of being thrown.
        /// </summary>
        private void FillResourceTable0(ILocaliztionTable result)
        {

            var filePath = FileName;
            try
            {

                IJsParser parser = GetParser();

                int totalFieldCount = 0;

                foreach (var className in parser.GetClassNames())
                {
                    foreach (var fieldName in parser.GetFieldNames(className))
                    {
                        totalFieldCount++;
                        var fieldValue = parser.GetFieldValue(className, fieldName);

                        var entry = result.AddEntry(Name, className, fieldName, Locale, fieldValue);
                    }
                }

                LocalizationFile.log.DebugFormat("JsResource file successfully loaded. File: '{0}', Entries: '{1}'", filePath, totalFieldCount);
            }
            catch (Exception ex)
            {
                LocalizationFile.log.ErrorFormat("An error occured while trying to load 'Js Resource'. File: {0}, Error: {1}", filePath, ex.Message);
            }



            LocalizationFile.log.InfoFormat("JsResource file successfully loaded. File: '{0}', Entries: '{1}'", Name, _table.Entries.Count);
        }

        /// <summary>
        /// Scans the single object literal of this locale's file, between the first '{' and the
        /// last '}', into key/value pairs added under className and Locale. A string ends only on
        /// the quote kind that opened it, and the other kind inside it is stored with a backslash.
        /// Outside strings, spaces, colons and backslashes are dropped. Example:
        /// {a:'it"s',b:"x\"y",} stores a as it\"s and b as x\"y, text that fits back inside the
        /// double quotes Build2 writes.
        /// </summary>
        void FillResourceTable1(ILocaliztionTable table, string className)
        {

            var filePath = GetInputPath(Locale);
            try
            {

                var content = GetContent();
                int entryCount = 0;

                var startingIndex = content.IndexOf("{") + 1;
                var endingIndex = content.LastIndexOf("}");

                bool isString = false;
                char startingDelimiter = '"';
                var value = "";
                var key = "";

                for (var i = startingIndex; i < endingIndex; i++)
                {
                    var curr = content[i];
                    switch (curr)
                    {
                        case ' ':
                        case ':':
                            if (isString)
                            {
                                value += curr;
                            }


                        break;
                        case '"':
                        case '\'':
                            if (isString)
                            {
                                if (startingDelimiter == curr)
                                {
                                    isString = false;
                                }
                                else
                                {
                                    value += "\\" + curr;
                                }
                            }
                            else
                            {
                                startingDelimiter = curr;
                                isString = true;
                            }

                            break;
                        case ',':
                            if (isString)
                            {
                                value += curr;
                            }
                            else
                            {
                                // A pair is added only at a comma outside strings, so a final pair
                                // not followed by a comma before '}' is not added.
                                table.AddEntry(Name, className, key, Locale, value);

                                key = "";
                                value = "";
                            }
                        break;
                        case '\\':
                            if (isString)
                            {
                                // The backslash and the character after it are copied together,
                                // and i is advanced past that character so a quote there cannot
                                // end the string. content[i+1] stays in range because i is below
                                // endingIndex, so at worst it reads the closing '}'.
                                value += "\\"+content[i+1];
                                i++;
                            }

                            break;
                        default:
                            if (isString)
                            {
                                value += curr;
                            }
                            else
                            {
                                key += curr;
                            }

                            break;
                    }



                }

                LocalizationFile.log.DebugFormat("JsResource file successfully loaded. File: '{0}', Entries: '{1}'", filePath, entryCount);
            }
            catch (Exception ex)
            {
                LocalizationFile.log.ErrorFormat("An error occured while trying to load 'Js Resource'. File: {0}, Error: {1}", filePath, ex.Message);
            }



            LocalizationFile.log.InfoFormat("JsResource file successfully loaded. File: '{0}', Entries: '{1}'", Name, _table.Entries.Count);

        }


        /// <summary>
        /// Drops the cached parser, so the next GetParser call rereads and reparses the content.
        /// </summary>
        public override void FreeMemory()
        {
            _parser = null;
        }
    }
}
