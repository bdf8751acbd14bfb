/*
 * Reads and edits JavaScript text laid out as define("Name", ...) modules, collecting each object
 * property as a field with its class name, field name and value. It has two paths. Parse and
 * SetFieldValue work on a JsToken tree built from Content and cached in _tokens, and they write
 * edits back through the tree's Source. Parse_dep and SetFieldValue_dep instead scan the text
 * produced by Preparse and record each class's character span in Classes, so Parse_dep must run
 * before SetFieldValue_dep. After each edit, SetFieldValue_dep shifts the later spans so they
 * still match Content.
 */
namespace DRANOZA.Alvirex.SharePoint.Localization
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    using DRANOZA.Alvirex.SharePoint.BeldeTo;

    /// <summary>
    /// _fields and Content are not declared here, so they come from JsParser; Preparse, Parse and
    /// SetFieldValue override its hooks.
    /// </summary>
    public class NextJsParser : JsParser
    {
        /// <summary>
        /// Two passes: the first squeezes spaces while tracking quote state, and the second strips
        /// comments and blank lines. Content holds the result.
        /// </summary>
        public override bool Preparse(string content)
        {
            var stringBuilder = new StringBuilder();
            Content = "";
            var singleQuoteOpen = false;
            var doubleQuoteOpen = false;
            var prev = '\0';
            for (var i = 0; i < content.Length; i++)
            {
                var ch = content[i];
                var next = ((i + 1) < content.Length) ? content[i + 1] : '\0';
                switch (content[i])
                {
                    case ' ':
                        // Outside quotes a run of spaces shrinks to one, and a space beside '=' is
                        // dropped even inside quotes, so `a = b` becomes `a=b` and `x   y` becomes
                        // `x y`.
                        if ((prev != ' ' || singleQuoteOpen || doubleQuoteOpen) && next != '=' && prev != '=')
                        {
                            stringBuilder.Append(ch);
                        }
                        break;
                    case '\'':
                        // A single quote toggles the flag only when no double-quoted string is
                        // open and it is not escaped; the character is appended either way.
                        if (!doubleQuoteOpen && prev != '\\')
                        {
                            stringBuilder.Append('\'');
                            singleQuoteOpen = !singleQuoteOpen;
                        }
                        else
                        {
                            stringBuilder.Append("'");
                        }
                        break;
                    case '"':
                        // Unlike single quotes, double quotes toggle without checking for a
                        // preceding backslash.
                        if (!singleQuoteOpen)
                        {
                            doubleQuoteOpen = !doubleQuoteOpen;
                            stringBuilder.Append('"');
                        }
                        else
                        {
                            stringBuilder.Append('"');
                        }
                        break;
                    default:
                        stringBuilder.Append(ch);
                        break;
                }
                // prev is the raw input character, so a dropped space still counts as the previous
                // character.
                prev = content[i];
            }
            Content = stringBuilder.ToString();
            // If anything below throws, Content keeps the space-squeezed text from the first pass.
            try
            {


                var content2 = Content;
                content2 = Regex.Replace(content2, @"\/\*[\s\S]*?\*\/|([^:]|^)\/\/.*$", "");

                var contentBuilder = new StringBuilder();
                // Splitting on both '\r' and '\n' leaves empty pieces for CRLF endings; the filter
                // drops them along with blank lines and lines that start with `//`.
                var lines = content2.Split('\r', '\n');
                var noCommentLines = lines.Where(x => !String.IsNullOrWhiteSpace(x) && !x.Trim().StartsWith("//")).ToList();
                noCommentLines.ForEach(x => contentBuilder.AppendLine(x));
                Content = contentBuilder.ToString();
            }
            catch
            {

            }

            // Always returns true.
            return true;
        }

        /// <summary>
        /// A quote toggles its flag only when the other kind is not open and the character before
        /// it is not a backslash. prev carries over between calls, so this must see every character
        /// in order, as the Search and Split loops do.
        /// </summary>
        private void QuoteSwitch(char ch, ref char prev, ref bool inQuote, ref bool inDoubleQuote)
        {
            if (ch == '"' && !inQuote && prev != '\\') inDoubleQuote = !inDoubleQuote;
            if (ch == '\'' && !inDoubleQuote && prev != '\\') inQuote = !inQuote;
            prev = ch;
        }

        /// <summary>
        /// Scans the text from Preparse for define( and fills Classes and _fields from the object
        /// literal that follows each match.
        /// </summary>
        public bool Parse_dep(string content)
        {
            var preRes = Preparse(content);
            var inQuote = false;
            var inDoubleQuote = false;
            Classes = new List<Class>();
            _fields = new List<field>();
            var index = 0;
            index = Content.IndexOf("define(", index);
            while (index >= 0)
            {
                var className = "";
                // The class name is the text between the first two double quotes after define(, so
                // a single-quoted name is not found.
                var nextIndex = Search(Content, index, ch => ch == '"') + 1;
                if (nextIndex > 0)
                {
                    var prev = ' ';
                    var lastQuote = Search(Content, nextIndex, ch => ch == '"') + 1;
                    if (lastQuote > 0)
                    {
                        className = Content.Substring(nextIndex, lastQuote - nextIndex - 1);
                        prev = ' ';
                        // The first brace outside quotes is skipped and the second is used: in
                        // `define("S",[],function(){return{A:"x"}})` the first opens the function
                        // body and the second opens the returned object.
                        var nextIndexStart = Search(Content, lastQuote, ch =>
                           {
                               QuoteSwitch(ch, ref prev, ref inQuote, ref inDoubleQuote);
                               return ch == '{' && !inQuote && !inDoubleQuote;
                           });
                        prev = ' ';
                        var curlyOpen = Search(Content, nextIndexStart + 1, ch =>
                                         {
                                             QuoteSwitch(ch, ref prev, ref inQuote, ref inDoubleQuote);
                                             return ch == '{' && !inQuote && !inDoubleQuote;

                                         });
                        if (curlyOpen > 0)
                        {
                            // The end is the first '}' outside quotes after the opening brace.
                            var curlyClose = Search(Content, curlyOpen + 1, ch =>
                                             {
                                                 QuoteSwitch(ch, ref prev, ref inQuote, ref inDoubleQuote);
                                                 return ch == '}' && !inQuote && !inDoubleQuote;
                                             });
                            if (curlyClose > curlyOpen)
                            {
                                index = curlyClose;
                                // classContent keeps the closing '}', so Split emits the last
                                // field even though Split drops any trailing piece.
                                var classContent = Content.Substring(curlyOpen + 1, curlyClose - curlyOpen);
                                // Start and Length cover both braces; SetFieldValue_dep later cuts
                                // Content with them.
                                Classes.Add(new Class() { Name = className, Start = curlyOpen, Length = (curlyClose + 1) - curlyOpen });
                                inQuote = false;
                                inDoubleQuote = false;
                                var sList = Split(classContent, 0, ch =>
                                                {
                                                    QuoteSwitch(ch, ref prev, ref inQuote, ref inDoubleQuote);
                                                    return (ch == ',' || ch == '}') && !inQuote && !inDoubleQuote;
                                                });
                                foreach (var s in sList)
                                {
                                    // Only the first ':' splits, so a value that contains colons
                                    // stays whole; a piece with no colon gets a null value. For
                                    // example, `{A:"x",B:'y'}` yields A→x and B→y.
                                    var nameVal = s.Split(new[] { ':' }, 2);
                                    _fields.Add(new field { ClassName = className, FieldName = nameVal[0], FieldValue = TrimQuots(nameVal.Length > 1 ? nameVal[1] : null) });
                                }
                            }
                        }
                    }
                }
                // When a class was read, the search resumes after its closing brace; otherwise it
                // resumes one character past the previous define(.
                index = Content.IndexOf("define(", index + 1);
            }

            return true;
        }

        /// <summary>
        /// Tokenizes the raw content without calling Preparse and leaves Classes empty, so
        /// SetFieldValue_dep has nothing to work on after this.
        /// </summary>
        public override bool Parse(string content)
        {
            Content = content;
            Classes = new List<Class>();
            _fields = new List<field>();
            var root = Tokenize();
            var classNameTokens = root.GetAll().Where(x => JSTokenHelper.IsClassName(x));
            foreach (var classToken in classNameTokens)
            {
                // A class's fields run up to the next `define` name token, or to the last token;
                // the end token itself is not examined.
                var end = classToken.FindNext(x => x.Type == JsToken.TokenType.Name && x.Value == "define");
                if (end == null)
                {
                    end = root.Last;
                }
                var current = classToken;
                while (current != null && current != end)
                {
                    if (JSTokenHelper.IsFieldName(current))
                    {
                        // A field is skipped when FindFieldValue returns null.
                        var value = current.FindFieldValue();
                        if (value != null)
                        {
                            var field = new field { ClassName = classToken.Value, FieldName = current.Value, FieldValue = value.Value };
                            _fields.Add(field);
                        }
                    }
                    current = current.Next;
                }
            }
            return true;
        }


        /// <summary>
        /// Trims whitespace and then removes at most one quote character from each end, checking
        /// each end on its own, so `  "abc'  ` becomes abc. Null or empty input is returned
        /// unchanged.
        /// </summary>
        public string TrimQuots(string str)
        {
            if (String.IsNullOrEmpty(str)) return str;
            var res = str.Trim();
            if (res.Length > 0 && (res[0] == '"' || res[0] == '\'')) res = res.Substring(1, res.Length - 1);
            if (res.Length > 0 && (res[res.Length - 1] == '"' || res[res.Length - 1] == '\'')) res = res.Substring(0, res.Length - 1);
            return res;
        }
        public NextJsParser()
        {
            _fields = new List<field>();
            Classes = new List<Class>();
            Content = "";
        }

        /// <summary>
        /// All setup is left to the base constructor.
        /// </summary>
        public NextJsParser(string content) : base(content)
        {
        }

        /// <summary>
        /// Each character is either a delimiter or is added to the current piece. Consecutive
        /// delimiters give empty strings, and the piece after the last delimiter is discarded, so
        /// "a,b," gives ["a","b"] but "a,b" gives only ["a"].
        /// </summary>
        public string[] Split(string source, int start, Func<char, bool> split)
        {
            var result = new List<string>();
            var res = "";
            while (start < source.Length)
            {
                if (split(source[start]))
                {
                    result.Add(res);
                    res = "";
                }
                else res += source[start];
                start++;
            }
            return result.ToArray();
        }

        /// <summary>
        /// The predicate is called once per character in order, which lets stateful lambdas track
        /// quotes; returns -1 when nothing matches or start is past the end.
        /// </summary>
        public int Search(string source, int start, Func<char, bool> criteria)
        {
            while (start < source.Length)
            {
                if (criteria(source[start]))
                {
                    return start;
                }
                start++;
            }
            return -1;
        }

        /// <summary>
        /// Puts a backslash before each quote character not already preceded by one: with ' as the
        /// quote, `it's` becomes `it\'s` and `it\'s` stays the same.
        /// </summary>
        public string EscapeQuotes(string source, char quote)
        {
            if (String.IsNullOrWhiteSpace(source) || !source.Contains(quote)) return source;
            var result = "";
            for (var i = 0; i < source.Length; i++)
            {
                if (source[i] == quote)
                {
                    if (i == 0 || source[i - 1] != '\\') result += "\\" + source[i];
                    else result += source[i];
                }
                else
                {
                    result += source[i];
                }
            }
            return result;
        }

        /// <summary>
        /// The tree is built once and then reused; later changes to Content are not seen unless
        /// refresh is true, and Parse does not pass it.
        /// </summary>
        private JsToken Tokenize(bool refresh = false)
        {
            if (_tokens == null || refresh)
            {
                _tokens = JsToken.Tokenize(Content);
            }
            return _tokens;
        }

        /// <summary>
        /// Works only on spans recorded by Parse_dep; the class match ignores case. A class
        /// starting at 0 or reaching the end of Content is skipped and false is returned.
        /// </summary>
        public bool SetFieldValue_dep(string className, string fieldName, string fieldValue)
        {
            var res = false;
            var _class = Classes.Where(x => String.Compare(x.Name, className, true) == 0).FirstOrDefault();
            if (_class != null && _class.Start > 0 && _class.Start + _class.Length < Content.Length)
            {
                var classContent = Content.Substring(_class.Start, _class.Length);
                var toFind = fieldName + ":";
                // Searching for ",name:" first avoids matching the end of a longer name; a match
                // at offset 0 is rejected by index > 0.
                var index = classContent.IndexOf("," + toFind);
                if (index < 0) index = classContent.IndexOf(toFind);
                if (index > 0)
                {
                    var start = index;

                    while (start < classContent.Length && classContent[start] != '\'' && classContent[start] != '\"') start++;
                    if (start < classContent.Length)
                    {
                        var end = start + 1;
                        while (end < classContent.Length)
                        {
                            // The closing quote must be the same kind as the opening one and must
                            // not be escaped.
                            if ((classContent[end] == classContent[start]) && classContent[end - 1] != '\\')
                            {
                                break;
                            }
                            end++;
                        }
                        if (end < classContent.Length)
                        {
                            var offset = 0;
                            // For `{A:"x",B:'y'}` and B set to it's: start is 9 and end is 11, c1
                            // is `{A:"x",B:'`, c2 is `'}`, and the result is `{A:"x",B:'it\'s'}`,
                            // 4 characters longer.
                            var c1 = classContent.Substring(0, start + 1);
                            var c2 = classContent.Substring(end);
                            char q = '\0';
                            q = classContent[start];
                            classContent = c1 + EscapeQuotes(fieldValue, q) + c2;
                            c1 = Content.Substring(0, _class.Start);
                            c2 = Content.Substring(_class.Start + _class.Length, Content.Length - _class.Length - _class.Start);
                            // offset is the change in length, added to the Start of every class
                            // that begins later so their spans stay aligned with the new Content.
                            offset = classContent.Length - _class.Length;
                            Content = c1 + classContent + c2;
                            _class.Length = classContent.Length;
                            // Success here means the new value occurs somewhere in Content after
                            // position 0.
                            res = Content.IndexOf(fieldValue) > 0;
                            Classes.Where(x => x.Start > _class.Start).ToList().ForEach(x => x.Start = x.Start + offset);
                        }
                    }
                }
            }

            return res;
        }
        /// <summary>
        /// An unknown class also ends in "Field Not Found", because FindField on a null start
        /// returns null. Success is signalled by not throwing, since res is returned unchanged as
        /// false.
        /// </summary>
        public override bool SetFieldValue(string className, string fieldName, string fieldValue)
        {
            var res = false;
            var tokens = Tokenize();
            var _class = JSTokenHelper.FindClass(tokens, className);
            var _property = JSTokenHelper.FindField(_class, fieldName);
            if (_property == null || _property.Next == null || _property.Next.Value != ":" || _property.Next.Next == null)
            {
                throw new Exception("Field Not Found");
            }
            // The token after the ':' takes the new value.
            _property.Next.Next.SetValue(fieldValue);
            // Content is rebuilt from the edited tree so it includes the change.
            Content = tokens.Source;
            return res;
        }

        /// <summary>
        /// Cached token tree for Content, shared by Parse and SetFieldValue.
        /// </summary>
        private JsToken _tokens;

        private static class JSTokenHelper
        {
            public static bool IsClassName(JsToken token)
            {
                // A class name is whatever token directly follows `define (`, of any token type.
                var result = token.Previous != null && token.Previous.Value == "(" && token.Previous.Previous != null && token.Previous.Previous.Value == "define";
                return result;
            }
            public static JsToken FindClass(JsToken start, string className)
            {
                // Class names are matched without regard to case.
                return start.FindNext(x => IsClassName(x) && String.Compare(x.Value, className, true) == 0);
            }
            public static JsToken FindField(JsToken start, string fieldName)
            {
                var current = start;
                // Double quotes are removed from the requested name, and the match below is
                // case-sensitive.
                fieldName = fieldName.Replace("\"", "");
                while (current != null)
                {
                    // if endclassdefined
                    if (current.Value == "define") return null;
                    if (IsFieldName(current))
                    {
                        if (current.Value == fieldName)
                        {
                            return current;
                        }
                    }
                    current = current.Next;
                }
                return null;
            }

            public static bool IsFieldName(JsToken token)
            {
                // A field name is a string-literal or name token directly followed by a ':' token.
                var result = token != null && (token.Type == JsToken.TokenType.StringLiteral || token.Type == JsToken.TokenType.Name) && token.Next != null && token.Next.Value == ":";
                return result;
            }
        }

        /// <summary>
        /// Spans recorded by Parse_dep as character offsets into Content.
        /// </summary>
        private List<Class> Classes;

        /// <summary>
        /// Holds one class name and the span of its object literal, braces included.
        /// </summary>
        private class Class
        {
            private string _Name;
            private int _Start;
            private int _Length;

            public string Name
            {
                get
                {
                    return _Name;
                }

                set
                {
                    _Name = value;
                }
            }

            public int Start
            {
                get
                {
                    return _Start;
                }

                set
                {
                    _Start = value;
                }
            }

            public int Length
            {
                get
                {
                    return _Length;
                }

                set
                {
                    _Length = value;
                }
            }
        }
    }

}
