/*
 * Splits JavaScript source text into a doubly linked chain of JsToken nodes, and supports
 * navigating the chain, classifying tokens and rewriting string literals in place. Tokenize drives
 * the private scanner _GetNext. Each call creates one node, links it after the previous node and
 * moves its Position just past the token it read. Only the first node holds the source string.
 * Every node reads its raw text as the slice between the previous node's Position and its own, and
 * derives and caches its value and type from that slice. SetValue rewrites the shared source and
 * shifts the Position of the edited node and all later nodes, so edits must go through it to keep
 * these slices aligned.
 */
namespace DRANOZA.Alvirex.SharePoint.Localization
{
    using System;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Each instance is one token and also one node of the chain; the first node also owns the
    /// source text and the list cached by GetAll.
    /// </summary>
    public class JsToken
    {
        /// <summary>
        /// Set and read only through First, so it stays null on every node except the first.
        /// </summary>
        private string _source;
        private string _value;
        /// <summary>
        /// Cached slice of the source for this token, leading whitespace included; it is taken
        /// again when blank or when a refresh is asked for.
        /// </summary>
        private string rawValue;
        private JsToken _first;
        private JsToken _last;
        /// <summary>
        /// Null until the token is classified. The scanner may preset it (RegEx, Operator, Keyword,
        /// Name, Numeric), and a preset value takes precedence over classification by text.
        /// </summary>
        private TokenType? _type;
        private int? orderingIndex;
        private List<JsToken> all;
        public Guid Id { get; private set; }
        /// <summary>
        /// Exclusive end offset in Source, so the raw text runs from Previous.Position (or 0) up to
        /// Position; it is -1 until the scanner places the node.
        /// </summary>
        public int Position { get; private set; }
        /// <summary>
        /// Holds the whitespace that comes before the token (space, tab, CR, LF); it is part of the
        /// raw value but removed from the trimmed value.
        /// </summary>
        public string Trailing;

        /// <summary>
        /// Index of the token's last character.
        /// </summary>
        private int TokenEnd { get { return Position - 1; } }
        private int RawStart { get { return Previous == null ? 0 : Previous.Position; } }
        /// <summary>
        /// Offset of the first character after the leading whitespace.
        /// </summary>
        private int TokenStart { get { return RawStart + Trailing.Length; } }
        private string RawValue { get { return GetRawValue(); } }
        /// <summary>
        /// Same result as GetTrimedRawValue() without a refresh.
        /// </summary>
        private string TrimedRawValue
        {
            get
            {
                string v = GetRawValue();
                if (string.IsNullOrWhiteSpace(v)) return "";
                int tLen = string.IsNullOrEmpty(Trailing) ? 0 : Trailing.Length;
                // The prefix is cut only when text follows it; a raw value made only of whitespace
                // has already returned empty above.
                if (tLen > 0 && tLen < v.Length)
                {
                    return v.Substring(tLen, v.Length - tLen);
                }
                return v;
            }
        }


        /// <summary>
        /// Walks Previous links recursively and caches the head, so a node later linked in front of
        /// the head is not seen by nodes that already cached it.
        /// </summary>
        public JsToken First
        {
            get
            {
                if (_first == null)
                {
                    _first = (Previous == null) ? this : Previous.First;
                }
                return _first;
            }
        }
        /// <summary>
        /// Walks Next links recursively and caches the tail; Tokenize reads it from the tail
        /// backwards so every node caches it in one pass.
        /// </summary>
        public JsToken Last
        {
            get
            {
                if (_last == null)
                {
                    _last = (Next == null) ? this : Next.Last;
                }
                return _last;
            }
        }
        public string Value
        {
            get { return GetValue(); }
        }
        /// <summary>
        /// Computed from the text on first read unless the scanner already set it.
        /// </summary>
        public TokenType Type
        {
            get
            {
                if (!_type.HasValue)
                {
                    _type = GetTokenType();
                }
                return _type.Value;
            }
        }
        public bool IsComment()
        {
            return Type == TokenType.Comment || Type == TokenType.CommentLine;
        }

        public JsToken Previous { get; set; }
        public JsToken Next { get; set; }

        /// <summary>
        /// The text lives on the first node, so setting it on any node replaces the text of the
        /// whole chain.
        /// </summary>
        public string Source
        {
            get { return First._source; }
            set { First._source = value; }
        }
        /// <summary>
        /// Raw text without the leading whitespace: raw "  foo" with Trailing "  " gives "foo".
        /// Refresh forces a new slice from Source.
        /// </summary>
        public string GetTrimedRawValue(bool refresh = false)
        {
            string v = GetRawValue(refresh);
            if (string.IsNullOrWhiteSpace(v)) return "";

            int tLen = string.IsNullOrEmpty(Trailing) ? 0 : Trailing.Length;
            if (tLen > 0 && tLen < v.Length)
            {
                return v.Substring(tLen, v.Length - tLen);
            }
            return v;
        }


        /// <summary>
        /// A blank cached value is always computed again, so an empty string literal is re-derived
        /// on every call.
        /// </summary>
        public string GetValue(bool refresh = false)
        {
            if (string.IsNullOrWhiteSpace(_value) || refresh)
            {
                _value = _GetValue(refresh);
            }
            return _value;
        }
        /// <summary>
        /// Replaces the content of a string literal inside the shared source and keeps the
        /// positions of all later tokens in step.
        /// </summary>
        public void SetValue(string value)
        {
            value = value ?? string.Empty;
            if (Type != TokenType.StringLiteral)
            {
                throw new Exception(string.Format("Not implemented! Currently SetValue is only supported for 'String' values."));
            }

            // The opening quote of the existing literal decides which quote character must be
            // escaped in the new text.
            string openChar = GetTrimedRawValue().Substring(0, 1);
            string oldValue = GetValue();
            // New text may be given with matching surrounding quotes; they are removed so that
            // only the content is spliced in.
            if ((value.StartsWith("\"") && value.EndsWith("\"")) || (value.StartsWith("'") && value.EndsWith("'")))
            {
                value = value.Substring(1, value.Length - 2);
            }

            // Puts a backslash before each quote not already preceded by one. After an insert the
            // quote sits at idx + 1, so the search finds it again and skips it. With openChar '
            // the text it's becomes it\'s.
            var idx = value.IndexOf(openChar);
            while (idx > -1)
            {
                if (idx == 0 || value[idx - 1] != '\\')
                {
                    value = value.Insert(idx, "\\");
                }
                idx = value.IndexOf(openChar, idx + 1);
            }

            // Example: in a = "hi" the literal follows "=" (Position 3) with Trailing " ", so
            // tStart is 5, just after the opening quote. tEnd is 4 - 2 = 2, the old content
            // length, so the splice gives a = "bye".
            string src = this.Source;
            int tStart = Previous == null ? 0 : Previous.Position;
            tStart += Trailing.Length;
            tStart += 1;
            int tEnd = this.GetTrimedRawValue().Length - 2;

            string srcStart = src.Substring(0, tStart);
            string srcEnd = src.Substring(tStart + tEnd, src.Length - tStart - tEnd);
            // Written straight to the first node, so every node sees the new text.
            this.First._source = srcStart + value + srcEnd;

            // GetValue still returns the cached old content here, so shift is the change in
            // length: "hi" to "bye" gives 1.
            var shift = value.Length - GetValue().Length;
            // This node and every later one move by shift. Later nodes keep their cached raw text
            // and value, which still match because their text did not change.
            for (JsToken tt = this; tt != null; tt = tt.Next)
            {
                tt.Position = tt.Position + shift;
            }

            // Takes this token's raw text and value again from the updated source.
            GetValue(true);
        }
        /// <summary>
        /// Removes comment markers or quotes from the trimmed raw text. An unterminated block
        /// comment or quoted text throws, and a line comment keeps everything after the two
        /// slashes.
        /// </summary>
        private string _GetValue(bool refresh)
        {
            string vRaw = GetTrimedRawValue(refresh);
            if (string.IsNullOrEmpty(vRaw)) return "";
            if (vRaw.StartsWith("/*"))
            {
                if (!vRaw.EndsWith("*/")) throw new Exception("/* Mismatch");
                return vRaw.Substring(2, vRaw.Length - 4);
            }
            else if (vRaw.StartsWith("\""))
            {
                if (!vRaw.EndsWith("\"")) throw new Exception("\" Mismatch");
                return vRaw.Substring(1, vRaw.Length - 2);
            }
            else if (vRaw.StartsWith("'"))
            {
                if (!vRaw.EndsWith("'")) throw new Exception("' Mismatch");
                return vRaw.Substring(1, vRaw.Length - 2);
            }
            else if (vRaw.StartsWith("//"))
            {
                return vRaw.Substring(2, vRaw.Length - 2);
            }
            else
            {
                return vRaw;
            }
        }
        /// <summary>
        /// True when the token is only whitespace, or has not been placed yet.
        /// </summary>
        public bool IsEmpty()
        {
            return string.IsNullOrWhiteSpace(GetTrimedRawValue());
        }
        public bool IsEmptyOrComment()
        {
            // None, or a comment, or whitespace-only: the tokens NextNonEmpty-style searches skip.
            return Type == TokenType.Comment ||
                Type == TokenType.CommentLine ||
                IsEmpty() ||
                Type == TokenType.None;
        }

        /// <summary>
        /// Position -1 makes GetRawValue return empty text until the scanner places the node.
        /// </summary>
        public JsToken()
        {
            Position = -1;
            Trailing = "";
            _type = null;
            this.Id = System.Guid.NewGuid();
        }
        public bool IsDelim()
        {
            return Type == TokenType.Delimeter;
        }
        /// <summary>
        /// Same cache as the Type property.
        /// </summary>
        public TokenType GetTokenType()
        {
            if (!_type.HasValue)
            {
                _type = _GetTokenType();
            }
            return _type.Value;
        }
        /// <summary>
        /// Checks run in order. IsOperator is tested before the delimiter check, so a single ':',
        /// '|' or '&amp;' is classed as Operator, not Delimeter. Anything non-empty that is left
        /// and does not start with a digit is a Name.
        /// </summary>
        private TokenType _GetTokenType(bool refresh = false)
        {
            string v = GetTrimedRawValue(refresh);
            if (string.IsNullOrWhiteSpace(v)) return TokenType.None;
            if (v.StartsWith("/*")) return TokenType.Comment;
            if (v.StartsWith("//")) return TokenType.CommentLine;
            if (IsKeyword(v)) return TokenType.Keyword;
            if (IsOperator(v)) return TokenType.Operator;
            if (v[0] == '"' || v[0] == '\'') return TokenType.StringLiteral;
            if (v.Length == 1 && isDelim(v[0])) return TokenType.Delimeter;
            if (v.Length > 0 && "0123456789".IndexOf(v[0]) > -1) return TokenType.Numeric;
            if (v.Length > 0) return TokenType.Name;
            return TokenType.None;
        }
        /// <summary>
        /// True once the token ends at or past the end of the shared source.
        /// </summary>
        public bool IsLast()
        {
            return Position >= Source.Length;
        }




        /// <summary>
        /// Slices from the previous node's end to this node's end; positions before placement or
        /// past the end of Source give empty text. A whitespace-only slice is never cached, so it
        /// is sliced again on each call.
        /// </summary>
        public string GetRawValue(bool refresh = false)
        {
            if (string.IsNullOrWhiteSpace(this.rawValue) || refresh)
            {
                this.rawValue = RawStart >= 0 && Position > -1 && Position <= Source.Length
                                ? Source.Substring(RawStart, Position - RawStart)
                                : "";
            }
            return this.rawValue;
        }
        /// <summary>
        /// Compares the whole string, ignoring case, against a comma-bracketed list, so only exact
        /// words match: "variable" does not match "var".
        /// </summary>
        private static bool IsKeyword(string str)
        {
            if (string.IsNullOrWhiteSpace(str)) return false;

            return ",var,function,if,switch,case,".IndexOf("," + str.ToLowerInvariant() + ",") > -1;
        }
        /// <summary>
        /// Same whole-string match as IsKeyword, after trimming the input.
        /// </summary>
        private static bool IsOperator(string str)
        {
            if (string.IsNullOrWhiteSpace(str)) return false;

            return ",||,&&,&,|,*,+,-,?,:,!,".IndexOf("," + str.Trim().ToLowerInvariant() + ",") > -1;
        }
        private static bool IsSpace(char ch)
        {
            return ch == ' ' ||
                ch == '\t' ||
                ch == '\r' ||
                ch == '\n';
        }
        /// <summary>
        /// Whitespace counts as a delimiter, and so do ':', '|' and '&amp;'.
        /// </summary>
        private static bool isDelim(char ch)
        {
            return " ,;=()[]{}:|&\t\r\n".IndexOf(ch) > -1;
        }
        /// <summary>
        /// Returns the index of the first character from start on that satisfies stop, or -1 when
        /// the text is blank, start is past the end, or nothing matches.
        /// </summary>
        private static int IndexOfEx(string src, int start, Func<char, bool> stop)
        {
            var i = start;
            if (string.IsNullOrWhiteSpace(src) || i > src.Length - 1) return -1;

            while (i < src.Length)
            {
                if (stop(src[i])) return i;
                i++;
            }

            return -1;
        }
        /// <summary>
        /// Refreshes the token's value, then treats it as a regex only if it is at most 100
        /// characters long and .NET can build a Regex from it.
        /// </summary>
        private static bool IsRegEx(JsToken token)
        {
            if (token == null) return false;

            token.GetValue(true);
            if (token.Value.Length > 100) return false;
            Regex rg = null;
            try
            {
                rg = new Regex(token.Value);
            }
            catch (Exception e) { }

            return rg != null;
        }
        /// <summary>
        /// Tests whether .NET accepts the text as a pattern, slashes included; text longer than 200
        /// characters is rejected without trying.
        /// </summary>
        private static bool IsRegEx(string exp)
        {
            if (exp == null) return false;

            if (exp.Length > 200) return false;
            Regex rg = null;
            try
            {
                rg = new Regex(exp);
            }
            catch (Exception e) { /*assume this is not regex*/ }

            return rg != null;
        }
        /// <summary>
        /// Creates the node after current, links it both ways, starts it at current's end and scans
        /// one token, leaving Position just past it.
        /// </summary>
        private static JsToken _GetNext(string source, JsToken current)
        {
            JsToken x;

            x = new JsToken();
            x.Previous = current;
            // Only the first node receives the source argument; later calls read the text back
            // from the chain instead.
            if (x.Previous == null) x.Source = source;
            else source = x.Previous.Source;
            if (current != null) current.Next = x;
            x.Position = current == null ? 0 : current.Position;
            if (string.IsNullOrWhiteSpace(source)) return x;
            // A null return means current had already reached the end of the text.
            if (x.Position > source.Length - 1) return null;

            // Leading whitespace becomes Trailing; if the text ends here, the node is a
            // whitespace-only final token.
            while (x.Position < source.Length && IsSpace(source[x.Position]))
            {
                x.Trailing += source[x.Position];
                x.Position += 1;
            }

            if (!(x.Position < source.Length)) return x;



            char c = (char)0;
            char prev = (char)0;
            char next = (char)0;
            // val collects the characters scanned for this token, without Trailing; prev is the
            // last character that fell through to the end of the loop.
            string val = "";
            while (x.Position < source.Length)
            {
                c = source[x.Position];
                val += c;

                next = x.Position + 1 < source.Length ? source[x.Position + 1] : (char)0;

                // A slash that does not start a comment may open a regex literal. If other
                // characters were already scanned, the token ends before the slash.
                if (c == '/' && next != '/' && next != '*')
                {
                    if (val != "/") { break; }

                    // Scans to the next unescaped '/' on the same line. escp counts the current
                    // run of backslashes, so a slash after two backslashes closes the literal.
                    var p = x.Position + 1;
                    var reg = "/";
                    var escp = 0;
                    while (p < source.Length)
                    {
                        reg += source[p];
                        if (source[p] == '/' && (source[p - 1] != '\\' || escp % 2 == 0)) { break; }
                        if (source[p] == '\r' || source[p] == '\n') { break; }
                        if (source[p] == '\\') escp++;
                        else escp = 0;
                        p++;
                    }
                    // The text is taken as a regex when the previous token is "return", or when it
                    // is not a number, name or keyword (so a / b stays division) and the
                    // slash-delimited text parses. The token ends right after the closing slash,
                    // so any flag letters become the next token; otherwise the slash falls
                    // through.
                    if (p < source.Length && source[p] == '/')
                    {
                        p++;
                        if (x.Previous.Value.ToLowerInvariant() == "return" ||
                            (x.Previous.Type != TokenType.Numeric && x.Previous.Type != TokenType.Name && x.Previous.Type != TokenType.Keyword && 
                            IsRegEx(reg)))
                        {
                            x.Position = p;
                            x._type = TokenType.RegEx;
                            break;
                        }
                    }
                }

                // A "//" starts a comment only at the token's start. x.Value is read while
                // Position still sits on the slash, so it holds just Trailing plus earlier
                // characters. The comment stops before the CR or LF, which becomes the next
                // token's Trailing.
                if (c == '/' && next == '/')
                {
                    if (string.IsNullOrWhiteSpace(x.Value))
                    {
                        int p = x.Position + 2;
                        while (p < source.Length)
                        {
                            if (source[p] == '\r' || source[p] == '\n')
                            {
                                break;
                            }
                            p++;
                        }

                        x.Position = p;
                        break;
                    }
                    else break;
                }

                if (c == '/' && next == '*')
                {
                    if (string.IsNullOrWhiteSpace(x.Value))
                    {
                        int p = x.Position + 2;
                        while (p < source.Length)
                        {
                            if (p + 1 < source.Length && source[p] == '*' && source[p + 1] == '/')
                            {
                                break;
                            }
                            p++;
                        }

                        x.Position = p + 2;
                        break;
                    }
                    else break;
                }

                // stop tracks the previous character and the current run of backslashes, so a
                // quote closes the literal only after zero or an even number of backslashes. A CR
                // or LF before the closing quote throws, and so does reaching the end without one,
                // since IndexOfEx then returns -1.
                if (c == '\'')
                {
                    var v = prev;
                    var backslashes = 0;
                    Func<char, bool> stop = (ch) =>
                    {
                        var r = ch == '\'' && (v != '\\' || backslashes % 2 == 0);

                        if (ch == '\\')
                            backslashes++;
                        else
                            backslashes = 0;

                        v = ch;

                        if (ch == '\r' || ch == '\n')
                        {
                            throw new Exception("''' Mismatch");
                        }

                        return r;
                    };
                    var p = IndexOfEx(source, x.Position + 1, stop);
                    if (p <= x.Position)
                    {
                        throw new Exception(string.Format(" (') Mismatch. Openning single quote at {0} is not properly closed. ", x.Position));
                    }

                    x.Position = p + 1;
                    break;
                }
                // Same closing and error rules as single-quoted text.
                if (c == '"')
                {
                    var v = prev;
                    var backslashes = 0;
                    Func<char, bool> stop = (ch) =>
                    {
                        var r = ch == '"' && (v != '\\' || backslashes % 2 == 0);

                        if (ch == '\\')
                            backslashes++;
                        else
                            backslashes = 0;

                        v = ch;

                        if (ch == '\r' || ch == '\n')
                        {
                            throw new Exception("'\"' Mismatch");
                        }
                        return r;
                    };
                    var p = IndexOfEx(source, x.Position + 1, stop);

                    if (p <= x.Position)
                    {
                        throw new Exception("'\"' Mismatch");
                    }
                    x.Position = p + 1; ;
                    break;
                }
                // A delimiter becomes its own one-character token when nothing else was scanned.
                // Otherwise it ends the current token and is read again by the next call.
                if (isDelim(c))
                {
                    if (string.IsNullOrWhiteSpace(x.Value))
                    {
                        x.Position += 1;
                        break;
                    }
                    else break;
                }
                // val is tested whole, so an operator character matches only when it opens the
                // token; it becomes a one-character Operator token.
                if (IsOperator(val))
                {
                    x.Position += 1;
                    if (c == '|' && next == '|') x.Position += 1;
                    if (c == '&' && next == '&') x.Position += 1;

                    x._type = TokenType.Operator;
                    break;
                }
                // A name starts with a letter or '_' and runs on over letters, digits, '_' and
                // '$'; its type is Keyword or Name, decided ignoring case.
                if (char.IsLetter(c) || c == '_')
                {
                    while (x.Position < source.Length && ((char.IsLetterOrDigit(c) || c == '_') || c == '$'))
                    {
                        x.Position += 1;
                        c = x.Position < source.Length ? source[x.Position] : (char)0;
                    }

                    x._type = IsKeyword(x.GetValue()) ? TokenType.Keyword : TokenType.Name;
                    break;
                }

                // Only digits are taken, so "3.14" splits into "3" and ".14": the '.' falls
                // through, then the digits follow it in the same token.
                if (char.IsDigit(c))
                {
                    while (x.Position < source.Length && char.IsDigit(c))
                    {
                        x.Position += 1;
                        c = x.Position < source.Length ? source[x.Position] : (char)0;
                    }

                    x._type = TokenType.Numeric;
                    break;
                }

                // Any other character, such as '.', '$' or a slash that was not taken as a regex,
                // is added to the token and scanning goes on.
                prev = c;
                x.Position += 1;
            }


            // Values read during the scan were sliced while Position was mid-token and may be
            // cached, so Refresh re-slices them from the final Position.
            if (x != null)
            {
                x.Refresh();
            }
            return x;
        }


        /// <summary>
        /// Calls _GetNext until a node ends at or past the end of the text, then steps back from
        /// the tail so every node caches Last, and returns the head. For "a=1" the chain is Name a,
        /// Delimeter =, Numeric 1.
        /// </summary>
        public static JsToken Tokenize(string source)
        {
            JsToken t;
            t = _GetNext(source, null);
            while (!t.IsLast())
            {
                t = _GetNext(source, t);
            }
            while (t != null && t.Previous != null)
            {
                var tail = t.Last;
                t = t.Previous;
            }

            return t.First;
        }

        /// <summary>
        /// Counts brackets by Value whatever the token type, so a quoted '}' also counts because
        /// its Value has the quotes removed. Returns null if the chain ends before the count
        /// reaches zero.
        /// </summary>
        private static JsToken FindNextClosingMatch(JsToken token)
        {
            if (token.Value != "{" && token.Value != "[" && token.Value != "(")
                throw new Exception("Invalid openning for match. Openning token should be '{' or '[' or '(");

            var oh = token.Value;

            var ch = "";
            switch (token.Value)
            {
                case "{": ch = "}"; break;
                case "(": ch = ")"; break;
                case "[": ch = "]"; break;
                default:
                    throw new Exception("Invalid openning for match. Openning token should be '{' or '[' or '(");
            }

            var count = 1;
            while (true)
            {
                token = token.Next;
                if (token == null)
                    return null;

                if (token.Value == oh) count++;
                if (token.Value == ch) count--;

                if (count == 0) return token;
            }
        }

        /// <summary>
        /// Searches forward starting after this node; a null predicate returns Next, and no match
        /// returns null.
        /// </summary>
        public JsToken FindNext(Func<JsToken, bool> predicate)
        {
            JsToken next = Next;
            while (next != null && predicate != null && !predicate(next))
            {
                next = next.Next;
            }

            return next;
        }

        /// <summary>
        /// For a name followed by ':' and a string literal, returns the literal, skipping
        /// whitespace-only and comment tokens in between. The ':' qualifies because classification
        /// types it as Operator; any other shape, such as a numeric value, gives null.
        /// </summary>
        public JsToken FindFieldValue()
        {
            var ps = this;

            var colon = ps.NextNonEmpty;
            if (colon != null && colon.Type == TokenType.Operator && colon.Value == ":")
            {
                var val = colon.NextNonEmpty;
                if (val != null && val.Type == TokenType.StringLiteral)
                {
                    return val;
                }
            }

            return null;
        }
        /// <summary>
        /// Nearest following token that is neither a comment nor whitespace-only.
        /// </summary>
        public JsToken NextNonEmpty
        {
            get
            {
                return Next == null ? null : this.FindNext(s => !s.IsComment() && !s.IsEmpty());
            }
        }
        /// <summary>
        /// Mirror of FindNext, walking Previous links.
        /// </summary>
        public JsToken FindPrevious(Func<JsToken, bool> predicate)
        {
            JsToken prev = Previous;
            while (prev != null && predicate != null && !predicate(prev))
            {
                prev = prev.Previous;
            }

            return prev;
        }


        /// <summary>
        /// Takes raw text and value again from the current Position, and drops only this node's
        /// OrderingIndex before reading it again; later nodes keep their cached indices.
        /// </summary>
        public void Refresh()
        {
            var r = GetRawValue(true);
            var v = GetValue(true);
            orderingIndex = null;
            var index = this.OrderingIndex;
        }
        /// <summary>
        /// True only for a single-character value equal to ch.
        /// </summary>
        public bool Equals(char ch)
        {
            return Value.Length == 1 && Value[0] == ch;
        }


        public bool IsOpeningBrace()
        {
            return Type == TokenType.Delimeter && Equals('{');
        }
        public bool IsClosingBrace()
        {
            return Type == TokenType.Delimeter && Equals('}');
        }

        /// <summary>
        /// Counts only Delimeter tokens. For ( a [ ( ) ] ) the count from the first '(' runs 2, 1,
        /// 0, so the last ')' is returned, and '[' and ']' do not change it.
        /// </summary>
        public JsToken GetClosingMatch()
        {
            JsToken token = this;
            if (token.Value != "{" && token.Value != "[" && token.Value != "(")
                throw new Exception("Invalid openning for match. Openning token should be '{' or '[' or '(");

            var oh = token.Value;

            var ch = "";
            switch (token.Value)
            {
                case "{": ch = "}"; break;
                case "(": ch = ")"; break;
                case "[": ch = "]"; break;
                default:
                    throw new Exception("Invalid openning for match. Openning token should be '{' or '[' or '(");
            }

            var count = 1;
            while (true)
            {
                token = token.Next;
                if (token == null) return null;

                if (token.Type == JsToken.TokenType.Delimeter && token.Value == oh)
                {
                    count++;
                }
                if (token.Type == JsToken.TokenType.Delimeter && token.Value == ch)
                {
                    count--;
                }

                if (count == 0) return token;
            }
        }
        /// <summary>
        /// Reference identity; this is an overload and does not override object.Equals.
        /// </summary>
        public bool Equals(JsToken other)
        {
            return object.ReferenceEquals(this, other);
        }
        /// <summary>
        /// Zero-based place in the chain, one more than Previous. It is set as each node is
        /// scanned, because Refresh reads it.
        /// </summary>
        public int OrderingIndex
        {
            get
            {
                if (!orderingIndex.HasValue)
                    orderingIndex = Previous == null ? 0 : Previous.OrderingIndex + 1;

                return orderingIndex.Value;
            }
        }
        public override string ToString()
        {
            return string.Format("{0}: '{1}'", this.Type, this.Value);
        }
        /// <summary>
        /// IsAfter and IsBefore compare end offsets only.
        /// </summary>
        public bool IsAfter(JsToken other)
        {
            return other != null && other.Position < Position;
        }
        public bool IsBefore(JsToken other)
        {
            return other != null && other.Position > Position;
        }

        /// <summary>
        /// Any node returns the list cached on the first node; pass refresh after the chain's links
        /// change.
        /// </summary>
        public IEnumerable<JsToken> GetAll(bool refresh = false)
        {
            if (this.Previous != null) return First.GetAll(refresh);

            if (this.all == null || refresh)
            {
                this.all = new List<JsToken>();

                for (JsToken tt = this; tt != null; tt = tt.Next)
                {
                    this.all.Add(tt);
                }
            }
            return this.all;
        }


        /// <summary>
        /// RegEx is set only by the scanner, and Operator, Keyword, Name and Numeric may be set by
        /// it too; the other values come only from classification by text.
        /// </summary>
        public enum TokenType
        {
            None = 0,
            Comment = 1,
            CommentLine = 2,
            Delimeter = 3,
            Keyword = 4,
            StringLiteral = 5,
            Numeric = 6,
            RegEx = 7,
            Operator = 8,
            Name = 9
        }
    }
}
