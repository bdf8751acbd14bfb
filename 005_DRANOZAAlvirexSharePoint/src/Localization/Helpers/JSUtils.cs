using System;
using System.Collections.Generic;
using System.Linq;
using NUglify;
using NUglify.JavaScript;

namespace DRANOZA.Alvirex.SharePoint.Localization.Helpers
{
    /// <summary>
    /// JavaScript syntax checker over NUglify's parser (the successor of Microsoft.Ajax.Utilities).
    /// </summary>
    public class JSUtils
    {
        public List<UglifyError> Errors { get; private set; } = new List<UglifyError>();

        /// <summary>
        /// Parses the source and collects its errors and warnings, leaving out the comma-separated
        /// error codes (e.g. "JS1273,JS1281"). True when no error is left.
        /// </summary>
        public bool Parse(string source, string suuppressErrors = null)
        {
            Errors = new List<UglifyError>();
            var ignored = (suuppressErrors ?? "").Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var parser = new JSParser();
            parser.CompilerError += (s, e) =>
            {
                if (!ignored.Any(x => string.Equals(x, e.Error.ErrorCode, StringComparison.OrdinalIgnoreCase)))
                    Errors.Add(e.Error);
            };
            parser.Parse(source ?? "", new CodeSettings());
            return IsOk();
        }

        public List<UglifyError> GetErrors() => Errors;

        public bool IsOk() => !Errors.Any(x => x.IsError);

        /// <summary>
        /// True when the first token of the content, past white space and comments, is the given token.
        /// </summary>
        public static bool StartsWith(string content, string token)
        {
            if (content == null || token == null) return false;
            var root = Localization.JsToken.Tokenize(content);
            var first = root;
            while (first != null && first.IsEmptyOrComment()) first = first.Next;
            return first != null && first.Value == token;
        }
    }
}
