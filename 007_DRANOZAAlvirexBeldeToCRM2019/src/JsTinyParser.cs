/*
 * Splits a JavaScript source string into a lazily built chain of tokens, and finds function bodies
 * in it by keyword. Each Token holds a closure that scans the next token from where it ends, so
 * enumeration just follows these closures from a BOF sentinel until a null or EOF token. Text
 * helpers scan forward for balanced braces and backward for keywords, comments and quotes, and
 * IndexOf and FindBack use the backward checks to skip matches inside comments or strings.
 * FindFunction ties these together: it finds each keyword, walks back to the preceding 'function'
 * word, cuts the text through the matching brace, and wraps it in a JsFunction that is ranked by
 * how many keywords it contains.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DRANOZA.Alvirex.BeldeTo.CRM2019
{
    /// <summary>
    /// Acts as its own enumerator, holding the current token in _current; GetEnumerator hands out a
    /// fresh instance, so each foreach starts again at BOF.
    /// </summary>
    public class JsTinyParser : IEnumerator<JsTinyParser.Token>, IEnumerable<JsTinyParser.Token>
    {
        string _src;
        Token _current;

        bool removeComments;

        public enum TokenType
        {
            Unknown,
            Comment,
            Keyword,
            Name,
            Operator,
            Error,
            EOF,
            /// <summary>
            /// BOF marks the sentinel token the enumerator starts on; the scanner itself never
            /// produces it.
            /// </summary>
            BOF,
            White
        }

        /// <summary>
        /// Holds the character indices of an opening delimiter and its matching closing delimiter;
        /// either can be -1 when FindBoundary did not find it.
        /// </summary>
        public class Boundry
        {
            public int Start { get; private set; }
            public int End { get; private set; }
            public Boundry(int start, int end)
            {
                this.Start = start;
                this.End = end;
            }
        }
        public class Token
        {
            Token _prev;
            /// <summary>
            /// Returns the token scanned just before this one, or null for the first token reached
            /// from the constructor's BOF start or from NextToken.
            /// </summary>
            public Token Prev()
            {
                return _prev;
            }

            public string Value { get; private set; }
            public TokenType Type { get; private set; }
            public int Position { get; private set; }
            public bool IsError { get; private set; }
            /// <summary>
            /// Each call scans and builds a new token object; it yields null after an Error token,
            /// an EOF token, or a line comment that runs to the end of the source.
            /// </summary>
            public Func<Token> Next { get; private set; }
            public Token(TokenType type, string value, int position, Token prev, Func<Token> next)
            {
                Value = value;
                Position = position;
                Type = type;
                IsError = type == TokenType.Error;
                Next = next;
                this._prev = prev;
            }
            /// <summary>
            /// Returns true only for White and EOF tokens, so Comment tokens still pass through
            /// filters that use it, as in GetName.
            /// </summary>
            public bool IsWhiteOrCommand()
            {
                return Type == TokenType.EOF || Type == TokenType.White;
            }
        }


        /// <summary>
        /// Wraps the text of one extracted function in its own parser and scores that text against
        /// a set of keywords.
        /// </summary>
        public class JsFunction
        {
            JsTinyParser _parser;
            public string[] Keywords { get; private set; }
            public int Position { get; private set; }
            /// <summary>
            /// Rank is the integer percentage of keywords found in the function text, as computed
            /// by GetRank.
            /// </summary>
            public int Rank { get; private set; }
            public Boundry Boundary { get; private set; }
            private bool IsValid()
            {
                // The text must start with 'function', and its first brace pair must begin at a
                // '{' and end at a '}' inside the text.
                return _parser.Source != null && _parser.Source.StartsWith("function") && Boundary != null && _parser.IsValidBoundry(Boundary) && _parser.Source[Boundary.Start] == '{' && _parser.Source[Boundary.End] == '}';
            }

            public JsTinyParser Parser
            {
                get
                {
                    return _parser;
                }
            }

            /// <summary>
            /// Position is the offset of the text in the outer source; the constructor throws when
            /// the text fails IsValid, so a null source, which becomes an empty string, always
            /// throws.
            /// </summary>
            public JsFunction(string src, int position, params string[] keywords)
            {
                src = src ?? "";
                _parser = new JsTinyParser(src);
                this.Position = position;
                // Searching from offset 0 finds the first '{' of the text and its matching '}'.
                this.Boundary = _parser.FindBoundary(0, '{', '}');
                this.Keywords = keywords;
                this.Rank = GetRank(keywords);
                if (!IsValid())
                {
                    throw new Exception(String.Format("Invalid function source:'{0}'", src));
                }
            }

            bool HasKeyWord(string keyword)
            {
                return false;
            }
            public int GetRank(params string[] keywords)
            {
                int count = 0;
                foreach (string kw in keywords)
                {
                    // IndexOf skips matches inside comments or quoted lines, so only other
                    // occurrences are counted.
                    if (_parser.IndexOf(kw) > -1) count++;
                }
                // With keywords 'a', 'b' and 'c' and two of them found, 2 * 100 / 3 gives 66; an
                // empty list divides by 1 and gives 0.
                return count * 100 / (keywords.Length == 0 ? 1 : keywords.Length);
            }
            /// <summary>
            /// Replaces the keywords and returns the recomputed rank.
            /// </summary>
            public int SetKeyWords(string[] keywords)
            {
                this.Keywords = keywords;
                this.Rank = GetRank(keywords);
                return Rank;
            }
            public string GetName()
            {
                // Enumerates the function's own tokens, drops white space, and takes the token
                // right after the first 'function' keyword.
                var ret = _parser.Where(x => (!x.IsWhiteOrCommand())).SkipWhile(t => t.Value != "function").Skip(1).FirstOrDefault();
                if (ret == null)
                {
                    return null;
                }

                // An anonymous function such as 'function (a) {}' yields the operator '(', so this
                // returns an empty string; null means nothing follows 'function'.
                return (ret.Type == TokenType.Name ? ret.Value : "");
            }
        }
        public string Source
        {
            get
            {
                return _src;
            }
        }
        /// <summary>
        /// The BOF token's closure scans from offset 0 with no previous token, so the first real
        /// token has a null Prev.
        /// </summary>
        public JsTinyParser(string src)
        {
            _src = src;
            _current = new Token(TokenType.BOF, "", 0, null, () => _NextToken(0));
        }

        /// <summary>
        /// Finds the nearest 'function' at or before position, outside comments and strings, and
        /// cuts from it through the closing brace of the first brace pair after it; returns null
        /// when either is missing, while JsFunction throws if the cut text is not a valid function.
        /// </summary>
        private JsFunction ExtractFunction(int position, params string[] keywords)
        {
            int start = FindBack("function", position);
            JsFunction ret = null;
            if (start > -1)
            {
                Boundry bnd = FindBoundary(start);
                if (this.IsValidBoundry(bnd))
                {
                    var txt = _src.Substring(start, (bnd.End - start) + 1);
                    ret = new JsFunction(txt, start, keywords);
                }
            }
            return ret;
        }

        /// <summary>
        /// Scans forward from position, ignoring delimiters inside quotes, and returns the first
        /// start delimiter with its matching end; count tracks nesting depth. For '{a{b}c}' from 0:
        /// '{' sets s=0 and depth 1, the next '{' gives depth 2, '}' drops it to 1, and the final
        /// '}' at depth 1 sets e=6.
        /// </summary>
        public Boundry FindBoundary(int position, char start = '{', char end = '}')
        {
            int s = -1;
            int e = -1;
            bool quote = false;

            bool isValid = IsPositionValid(position);
            int count = 0;
            while (isValid && position < _src.Length)
            {
                var ch = _src[position];
                // Both quote characters toggle one shared flag, and while it is set, delimiters
                // are ignored.
                if (ch == '"' || ch == '\'')
                {
                    quote = !quote;
                }
                if (!quote)
                {
                    if (ch == start)
                    {
                        if (count == 0)
                            s = position;
                        count++;
                    }
                    if (ch == end)
                    {
                        // An end character seen before any start character also stops the scan
                        // here, leaving s at -1.
                        if (count < 2)
                        {
                            e = position;
                            break;
                        }
                        count--;
                    }
                }
                position++;
            }
            return new Boundry(s, e);
        }
        /// <summary>
        /// Returns the extracted function with the highest Rank, or null if no keyword leads to
        /// one. OrderBy is stable, so among equal ranks LastOrDefault picks the one found for the
        /// latest keyword in the list; the same function can be added more than once.
        /// </summary>
        public JsFunction FindFunction(params string[] keywords)
        {
            var src = _src;
            List<JsFunction> fns = new List<JsFunction>();
            foreach (string keyword in keywords)
            {
                // Only the first occurrence of each keyword outside comments and strings is used.
                var pos = IndexOf(keyword);
                if (pos > -1)
                {
                    var fn = ExtractFunction(pos, keywords);
                    if (fn != null)
                    {
                        fn.SetKeyWords(keywords);
                        fns.Add(fn);
                    }
                }
            }
            return fns.OrderBy(x => x.Rank).LastOrDefault();
        }
        public bool IsInComments(int position)
        {
            bool ml = false;
            if (position > _src.Length - 1 || position < 0) throw new Exception("Invalid Postion");
            while (position > -1)
            {
                var data = _src.Substring(position);
                if (data.StartsWith("//"))
                    return !ml;
                if (data.StartsWith("*/"))
                    return false;
                if (data.StartsWith("/*"))
                    return true;
                if (data.StartsWith("\n"))
                    ml = true;
                position--;
            }
            return false;
        }
        public bool IsValidBoundry(Boundry boundry, bool Throw = false)
        {
            return boundry != null && IsPositionValid(boundry.Start, Throw) && IsPositionValid(boundry.End, Throw);
        }
        public bool IsPositionValid(int position, bool Throw = false)
        {
            bool ret = (position < _src.Length) && (position > -1);
            if (!ret && Throw)
                throw new Exception("Invalid Postion");
            return ret;
        }
        /// <summary>
        /// Returns true when any quote character appears on the same line at or before position,
        /// and false once a line break is reached first; throws when position is outside the
        /// source.
        /// </summary>
        public bool IsInString(int position)
        {
            if (position > _src.Length - 1 || position < 0) throw new Exception("Invalid Postion");
            while (position > -1)
            {
                var data = _src.Substring(position);
                char ch = _src[position];
                if (ch == '\'' || ch == '"')
                    return true;
                if (data.StartsWith("\n"))
                    return false;
                position--;
            }
            return false;
        }
        /// <summary>
        /// String.IndexOf(string, int) compares using the current culture; when a match lies in a
        /// comment or string, the search repeats from the next character until it finds a match
        /// outside them or returns -1.
        /// </summary>
        public int IndexOf(string keyword, int startIndex = 0, bool notInComments = true, bool notInStrings = true)
        {
            var result = _src.IndexOf(keyword, startIndex);
            if (result > -1 && ((IsInComments(result) && notInComments) || (IsInString(result) && notInStrings)))
            {
                result = IndexOf(keyword, result + 1);
            }
            return result;
        }
        /// <summary>
        /// Walks backward from position, checking at each offset whether the text starts with
        /// keyword there, and returns the first such offset that the comment and string checks do
        /// not reject, or -1; throws when position is outside the source.
        /// </summary>
        public int FindBack(string keyword, int position, bool notInComments = true, bool notInStrings = true)
        {
            int res = -1;
            if (position > _src.Length - 1 || position < 0) throw new Exception("Invalid Postion");
            while (position > -1)
            {
                var data = _src.Substring(position);
                if (data.StartsWith(keyword))
                {
                    res = position;
                }
                res = (res > -1 && IsInComments(res) && notInComments) ? -1 : res;
                res = (res > -1 && IsInString(res) && notInStrings) ? -1 : res;
                if (res > -1)
                {
                    break;
                }
                position--;
            }
            return res;
        }

        public bool IsValidVariableNameChar(char ch)
        {
            return char.IsLetterOrDigit(ch) || ch == '_' || ch == '$';
        }
        /// <summary>
        /// Only these five words become Keyword tokens; every other word becomes a Name token.
        /// </summary>
        public bool IsKeyword(string word)
        {
            string kw = "function;if;while;for;var";
            return kw.Split(';').Contains(word);
        }
        public bool IsOperatorChar(char cch)
        {
            // Only these single characters become Operator tokens; characters such as ',', '<' or
            // quotes match no token class.
            char[] list = new[] { '/', '*', '+', '-', '=', ';', '(', ')', '!', '&', '|', '[', ']', '{', '}', '.' };
            return list.Contains(cch);
        }
        public bool IsWhite(char ch)
        {
            return new[] { ' ', '\t', '\n', '\r' }.Contains(ch);
        }


        /// <summary>
        /// Scans one token at start without a previous token; the result's Next continues the chain
        /// from there.
        /// </summary>
        public Token NextToken(int start)
        {
            return _NextToken(start);
        }
        /// <summary>
        /// Tries each token class in turn on the text from start; each branch runs only while
        /// result is still null, so later checks apply only when earlier ones did not match. Any
        /// character outside every class, such as a quote or a comma, makes this return null, which
        /// ends the enumeration.
        /// </summary>
        private Token _NextToken(int start, Token prev = null)
        {

            Token result = null;
            var src = _src;
            int pos = start;
            var s = src.Substring(start);



            // A start at or beyond the end of the source yields an EOF token whose Next yields
            // null.
            if (!IsPositionValid(start))
            {
                result = new Token(TokenType.EOF, "", start, prev, () => null);

            }
            // isComment
            if (result == null && s.StartsWith("/*"))
            {
                int l = s.IndexOf("*/");
                if (l > -1 && l < s.Length)
                {
                    var c = s.Substring(0, l + 2);
                    // The closure captures result, which holds this very token by the time the
                    // closure runs, so the next token's Prev points back here.
                    result = new Token(TokenType.Comment, c, pos, prev, () => _NextToken(pos + c.Length, result));
                }
                else
                {
                    // An unterminated block comment yields an Error token that ends the chain;
                    // MoveNext still returns true for it.
                    result = new Token(TokenType.Error, "Syntax Error: '*/' expected", pos, prev, () => null);
                }
            }
            // isLineComment
            if (result == null && s.StartsWith("//"))
            {
                int l = s.IndexOf("\n");
                if (l > -1 && l < s.Length)
                {
                    var c = s.Substring(0, l + 1);
                    result = new Token(TokenType.Comment, c, pos, prev, () => _NextToken(pos + c.Length, result));
                }
                else
                {
                    // A line comment that runs to the end of the source takes all the remaining
                    // text and ends the chain.
                    result = new Token(TokenType.Comment, s, pos, prev, () => null);
                }

            }
            string a;
            // whitespace
            if (result == null && IsPositionValid(pos) && IsWhite(src[pos]))
            {
                a = String.Empty;
                while (IsPositionValid(pos) && IsWhite(src[pos]))
                {
                    a += src[pos];
                    pos++;
                }
                // pos has already moved past the run, so scanning resumes after the last
                // white-space character, while Position stays at start.
                result = new Token(TokenType.White, a, start, prev, () => _NextToken(pos, result));
            }
            // isName|IsKeyword => @a-z,@A-Z,_,@0-@9,startwith|any
            if (result == null && IsPositionValid(pos) && IsValidVariableNameChar(src[pos]))
            {
                a = String.Empty;
                while (IsPositionValid(pos) && IsValidVariableNameChar(src[pos]))
                {
                    a += src[pos];
                    pos++;
                }
                // Digits are name characters too, so a number such as '42' becomes a Name token.
                result = new Token(IsKeyword(a) ? TokenType.Keyword : TokenType.Name, a, start, prev, () => _NextToken(pos, result));

            }
            // IsOperator => / * + - = ; ( ) ! & | [ ] { } .
            if (result == null && IsPositionValid(pos) && IsOperatorChar(src[pos]))
            {
                a = String.Empty;
                a += src[pos];
                pos++;
                // Operators are always one character long, so '==' becomes two Operator tokens.
                result = new Token(TokenType.Operator, a, start, prev, () => _NextToken(pos, result));
            }
            return result;
        }

        #region IEnumerable
        public IEnumerator<Token> GetEnumerator()
        {
            // Each enumeration gets a fresh parser over the same source, starting at its own BOF
            // token.
            return new JsTinyParser(_src);
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return new JsTinyParser(_src);
        }
        #endregion

        #region IEnumerable (IEnumerator)
        public Token Current
        {
            get
            {
                return _current;
            }
        }
        object System.Collections.IEnumerator.Current
        {
            get
            {
                return Current;
            }
        }
        void System.Collections.IEnumerator.Reset()
        {
            // This passes _current as the previous token, and it is still the BOF token when the
            // closure runs, so after a reset the first token's Prev is that sentinel.
            _current = new Token(TokenType.BOF, "", 0, null, () => _NextToken(0, _current));
        }
        bool System.Collections.IEnumerator.MoveNext()
        {
            // MoveNext returns false on a null or EOF token, and Current then holds that value.
            _current = _current.Next();
            return (_current != null && !(_current.Type == TokenType.EOF));
        }

        void IDisposable.Dispose()
        {
            // NOTHING
        }

        #endregion
    }
}
