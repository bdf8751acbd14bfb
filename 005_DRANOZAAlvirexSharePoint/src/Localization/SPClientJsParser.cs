using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DRANOZA.Alvirex.SharePoint.Localization
{
    /// <summary>
    /// Reader of the webpack-bundled SPClient string files: every name:"text" pair of the bundle is a
    /// field of one class named after the file.
    /// </summary>
    internal class SPClientJsParser : JsParser
    {
        readonly string _className;
        JsToken _tokens;

        public SPClientJsParser(string content, string fileName)
        {
            _className = Path.GetFileNameWithoutExtension(fileName ?? "") ?? "";
            Parse(content);
        }

        public override bool Parse(string content)
        {
            Content = content ?? "";
            _fields = new List<field>();
            _tokens = JsToken.Tokenize(Content);
            foreach (var token in _tokens.GetAll())
            {
                if (!IsFieldName(token)) continue;
                var value = token.FindFieldValue();
                if (value != null)
                    _fields.Add(new field { ClassName = _className, FieldName = token.Value, FieldValue = value.Value });
            }
            return true;
        }

        static bool IsFieldName(JsToken token)
        {
            if (token.Type != JsToken.TokenType.Name && token.Type != JsToken.TokenType.StringLiteral) return false;
            var colon = token.NextNonEmpty;
            return colon != null && colon.Type == JsToken.TokenType.Operator && colon.Value == ":";
        }

        /// <summary>
        /// Writes the text into the first string literal of the field and rebuilds Content.
        /// </summary>
        public override bool SetFieldValue(string className, string fieldName, string fieldValue)
        {
            if (!string.Equals(className, _className, StringComparison.OrdinalIgnoreCase))
                throw new Exception(string.Format("Field Not Found. {0}.{1}", className, fieldName));
            var token = _tokens.GetAll(true).FirstOrDefault(x => IsFieldName(x) && x.Value == fieldName && x.FindFieldValue() != null);
            if (token == null)
                throw new Exception(string.Format("Field Not Found. {0}.{1}", className, fieldName));
            token.FindFieldValue().SetValue(fieldValue);
            Content = _tokens.Source;
            var f = _fields.First(x => x.FieldName == fieldName);
            f.FieldValue = fieldValue;
            return true;
        }
    }
}
