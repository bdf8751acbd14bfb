/*
 * Reads JavaScript text made of assignment statements such as Res.Strings.Title = 'Hello'; and
 * turns each into a class name, field name and string value. Parse first runs Preparse, which
 * rewrites the text into one normalized form stored in Content. It then splits Content on
 * semicolons outside quotes and fills the field list. The Get methods read that list, while
 * SetFieldValue edits Content directly, so the list reflects such edits only after Parse is run
 * again on Content.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace DRANOZA.Alvirex.SharePoint.Localization
{
    /// <summary>
    /// JS string parser (db/localization/localize/resx.js)
    /// </summary>
    public class JsParser : IJsParser
    {
        /// <summary>
        /// Fields : class, FieldName, FieldValue
        /// </summary>
        protected List<field> _fields;
        /// <summary>
        /// Constructor
        /// </summary>
        public JsParser()
        {
            // Content starts empty rather than null so SetFieldValue can search it before any
            // parse.
            _fields = new List<field>();
            Content = "";
        }
        /// <summary>
        /// Constructor sets content and parse fields
        /// </summary>
        /// <param name="content"></param>
        public JsParser(string content)
        {
            // Parse builds _fields and sets Content through Preparse, so nothing else is
            // initialized here.
            Parse(content);
        }
        /// <summary>
        /// Content
        /// </summary>
        public virtual string Content { get; protected set; }
        /// <summary>
        /// Pre Parse Js String
        /// </summary>
        /// <param name="content"></param>
        public virtual bool Preparse(string content)
        {
            StringBuilder sb = new StringBuilder();
            Content = "";
            // isSqoute and isQoute track whether the scan is inside a single- or double-quoted
            // literal; prev holds the previous source character, not the emitted one, for the
            // escape and space checks.
            bool isSqoute = false;
            bool isQoute = false;
            char prev = '\0';
            for (int i = 0; i < content.Length; i++)
            {
                var chr = content[i];
                var next = ((i + 1) < content.Length) ? content[i + 1] : '\0';
                switch (content[i])
                {
                    case ' ':
                        // Outside literals a run of spaces collapses to one; any space directly
                        // before or after '=' is dropped, even inside a literal, so assignments
                        // come out in the form a="b".
                        if (prev != ' ' || isSqoute || isQoute)
                        {
                            if (next != '=' && prev != '=')
                                sb.Append(chr);
                        }
                        break;
                    case '\'':
                        // An unescaped single quote outside a double-quoted literal is emitted as
                        // a double quote, so 'Hi' becomes "Hi"; escaped single quotes or ones
                        // inside double quotes are copied as they are.
                        if (!isQoute && prev != '\\')
                        {
                            sb.Append('\"');
                            isSqoute = !isSqoute;
                        }
                        else
                            sb.Append("\'");
                        break;
                    case '"':
                        if (!isSqoute && prev != '\\')
                        {
                            isQoute = !isQoute;
                            sb.Append('"');
                        }
                        else
                        {
                            // A bare double quote inside a single-quoted literal gets a backslash
                            // so it stays inside the literal once its delimiters become double
                            // quotes, for example 'say "x"' becomes "say \"x\""; an already
                            // escaped one is copied.
                            if (prev == '\\')
                                sb.Append("\"");
                            else
                                sb.Append("\\\"");
                        }
                        break;
                    default:
                        sb.Append(chr);
                        break;
                }
                prev = content[i];
            }

            Content = sb.ToString();

            // If comment removal throws, Content keeps the quote-normalized text and the method
            // still returns true.
            try
            {
                var str = Regex.Replace(Content, @"\/\*[\s\S]*?\*\/|([^:]|^)\/\/.*$", "");
                var builder = new StringBuilder();
                // Drops blank lines and lines that start with // after trimming, then joins the
                // rest with line breaks.
                str.Split(new[] { '\r', '\n' }).Where(x => !string.IsNullOrWhiteSpace(x) && !x.Trim().StartsWith("//")).ToList().ForEach(x => builder.AppendLine(x));
                Content = builder.ToString();
            }
            catch
            {
            }
            return true;
        }

        /// <summary>
        /// Parse Js string
        /// </summary>
        /// <param name="content"></param>
        public virtual bool Parse(string content)
        {
            bool result = Preparse(content);
            try
            {
                _fields = new List<field>();

                string str = Content;

                bool IsQoute = false;
                bool IsSqoute = false;

                StringBuilder newBuilder = new StringBuilder();
                for (int i = 0; i < str.Length; i++)
                {
                    char ch = str[i];
                    switch (ch)
                    {

                        case '"':
                            // A double quote toggles the literal state unless a backslash precedes
                            // it; since Preparse escaped inner quotes, those do not end the
                            // literal.
                            if (!IsSqoute && ((i == 0) || (str[i - 1] != '\\')))
                                IsQoute = !IsQoute;
                            break;
                        case '\'':
                            if (!IsQoute)
                                IsSqoute = !IsSqoute;
                            break;
                        // Semicolons outside literals become the \x0001 marker, so the split below
                        // gives one statement per piece while semicolons inside values are kept.
                        case ';':
                            if (IsQoute == false && IsSqoute == false)
                                ch = '\x0001';
                            break;
                    }
                    newBuilder.Append(ch);
                }

                var ss = newBuilder.ToString().Split('\x0001');

                foreach (var x in ss)
                {
                    if (!string.IsNullOrWhiteSpace(x))
                    {
                        try
                        {
                            // Each statement is cut once at the first =" so a value may itself
                            // contain ="; for Res.Strings.Title="Hello" left is Res.Strings.Title
                            // and right is Hello followed by the closing quote.
                            var rays = x.Replace(@"= """, @"=""").Split(new[] { @"=""" }, 2, StringSplitOptions.None);
                            if (rays.Length > 1)
                            {
                                string left = rays[0];
                                string right = rays[1];
                                // Only values ending in a closing quote are kept; the last dot in
                                // left splits class from field, giving ClassName Res.Strings and
                                // FieldName Title. A left part with no dot makes Substring throw,
                                // and the inner catch skips that statement.
                                if (right.EndsWith(@""""))
                                {
                                    right = right.Substring(0, right.Length - 1);
                                    _fields.Add(new field { ClassName = left.Substring(0, left.LastIndexOf(".")), FieldName = left.Substring(left.LastIndexOf(".") + 1), FieldValue = right });
                                }
                            }
                        }
                        catch
                        {

                        }
                    }
                }
                result = true;
            }
            catch (Exception)
            {
                throw;
            }
            return result;
        }

        /// <summary>
        /// Get Class Names in js content
        /// </summary>
        /// <returns></returns>
        public virtual List<string> GetClassNames()
        {
            // Yields each class name once, in the order it first appears in the parsed text.
            List<string> result = _fields.GroupBy(test => test.ClassName).Select(grp => grp.First().ClassName).ToList();
            return result;
        }

        /// <summary>
        /// Get Field's names in a class
        /// </summary>
        /// <param name="className"></param>
        /// <returns></returns>
        public virtual List<string> GetFieldNames(string className)
        {
            // Returns every matching field name in parse order, duplicates included; an unknown
            // class gives an empty list.
            return _fields.Where(x => x.ClassName == className).Select(x => x.FieldName).ToList();
        }

        /// <summary>
        /// Get Field's value if Not Found Exception will throw
        /// </summary>
        /// <param name="className"></param>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        public virtual string GetFieldValue(string className, string fieldName)
        {
            field result;
            // When the same class and field were parsed more than once, the first entry is
            // returned.
            result = _fields.Where(x => x.ClassName == className && x.FieldName == fieldName).FirstOrDefault();
            if (result == null)
                throw new Exception(string.Format("Field Not Found. {0}.{1}", className, fieldName));
            return result.FieldValue;
        }

        /// <summary>
        /// Set field value
        /// </summary>
        /// <param name="className"></param>
        /// <param name="fieldName"></param>
        /// <param name="fieldValue"></param>
        /// <returns></returns>
        public virtual bool SetFieldValue(string className, string fieldName, string fieldValue)
        {
            bool result = false;
            // The key is matched against the normalized text from Preparse, which has no spaces
            // around '=' and uses double quotes.
            var cundeSep = className + "." + fieldName + "=\"";
            var idx = Content.IndexOf(cundeSep);
            if (idx > -1)
            {
                // The old value ends at the first quote-semicolon pair after the key; if there is
                // none, idx2 is -1 and Substring throws.
                var idx2 = Content.IndexOf("\";", idx);
                var left = Content.Substring(0, idx + cundeSep.Length);
                var right = Content.Substring(idx2);
                // Only Content changes; _fields keeps the old value until Parse runs again.
                // Example: Res.Title="Old"; with fieldValue New becomes Res.Title="New";.
                Content = left + fieldValue + right;
            }
            return result;
        }

        /// <summary>
        /// field structure
        /// </summary>
        protected class field
        {
            public string ClassName { get; set; }
            public string FieldName { get; set; }
            public string FieldValue { get; set; }
        }
    }
}
