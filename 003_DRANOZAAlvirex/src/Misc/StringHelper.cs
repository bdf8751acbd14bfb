/*
 * Replaces one character of a string, either statically on a given string or through IStringHelper
 * on the string the instance was built with.
 */
using System.Text;

namespace DRANOZA.Alvirex.Misc
{
    class StringHelper:IStringHelper
    {
        string _value;
        public StringHelper(string value)
        {
            _value = value;
        }
        public static string Replace(string target, int index, char value)
        {
            // Null, empty or out-of-range input returns target unchanged: Replace("cat", 0, 'b')
            // gives "bat", while index 3 or -1 gives "cat".
            if (!string.IsNullOrEmpty(target) && index > -1 && index < target.Length)
            {
                StringBuilder builder = new StringBuilder(target);
                builder[index] = value;
                return builder.ToString();

            }
            return target;
        }
        #region IStringHelper Members

        string IStringHelper.Replace(int index, char value)
        {
            return Replace(_value, index, value);
        }

        #endregion
    }
}
