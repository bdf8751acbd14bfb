/*
 * Collects health check results in the order they are recorded and renders them as a
 * tab-separated, fixed-width text table. Healthy, Unhealthy, Warning and Error each build a
 * HealthCheckResult, append it to the private list and return it, while Results exposes that same
 * list. Write, and both ToString overloads, walk the results, map each status to a short label,
 * cut names to a width, wrap descriptions into chunks, and end with a row of asterisks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DRANOZA.Alvirex.Library.Health
{
    public class HealthCheckContext
    {
        private List<HealthCheckResult> results = new List<HealthCheckResult>();
        public IEnumerable<HealthCheckResult> Results { get { return results; } }
        public HealthCheckContext()
        {
        }

        public HealthCheckResult Add(HealthCheckResult result)
        {
            results.Add(result);
            return result;
        }

        public HealthCheckResult Healthy(string description, string name = "")
        {
            return Add(new HealthCheckResult(name, description, null, HealtCheckStatus.Healthy));
        }
        public HealthCheckResult Unhealthy(string description, string name = "")
        {
            return Add(new HealthCheckResult(name, description, null, HealtCheckStatus.Unhealthy));
        }

        public HealthCheckResult Warning(string description, string name = "")
        {
            return Add(new HealthCheckResult(name, description, null, HealtCheckStatus.Warning));
        }
        /// <summary>
        /// Records status Unhealthy, so it prints the same "Err" label; the only difference is the
        /// attached exception.
        /// </summary>
        public HealthCheckResult Error(string description, Exception exception, string name = "")
        {
            return Add(new HealthCheckResult(name, description, exception, HealtCheckStatus.Unhealthy));
        }

        private string HealthStatus(HealtCheckStatus status)
        {
            switch (status)
            {
                case HealtCheckStatus.Healthy:
                    return "Ok";
                case HealtCheckStatus.Unhealthy:
                    return "Err";
                case HealtCheckStatus.Warning:
                    return "Warn";
                default:
                    return "";
            }
        }

        static IEnumerable<string> Split(string str, int chunkSize)
        {
            // Whole chunks only, so a trailing remainder is dropped: "abcde" with size 2 gives
            // "ab", "cd".
            return Enumerable.Range(0, str.Length / chunkSize)
                .Select(i => str.Substring(i * chunkSize, chunkSize));
        }

        static IEnumerable<string> ChunksUpto(string str, int maxChunkSize)
        {
            // Keeps the remainder: "abcde" with size 2 gives "ab", "cd", "e"; an empty string
            // yields no chunks.
            for (int i = 0; i < str.Length; i += maxChunkSize)
                yield return str.Substring(i, Math.Min(maxChunkSize, str.Length - i));
        }

        public static string Left(string value, int maxLength)
        {
            //Check if the value is valid
            if (string.IsNullOrEmpty(value)) return value;
            //Set the max length
            maxLength = Math.Abs(maxLength);

            // A negative length counts as its absolute value, so "abcdef" with -3 gives "abc";
            // null or empty comes back unchanged.
            return (value.Length <= maxLength
                   ? value
                   : value.Substring(0, maxLength)
                   );
        }



        public string Write(StringBuilder builder, int nameLen = 20, int descriptionLength = 60)
        {
            var index=0;
            // With the defaults this becomes "{0}\t{1,-20}\t{2,-60}\r\n", left-aligning name and
            // remark in padded columns.
            string format = "{0}\t{1,-" + nameLen + "}\t{2,-" + descriptionLength + "}\r\n";

            builder.AppendFormat(format, "Status", "Name", "Remarks");
            foreach (var item in Results)
            {
                index++;
                var buffer = 0;
                // An empty description yields no chunks, so that result writes no row at all.
                var lines = ChunksUpto(item.Desription, descriptionLength).ToArray();

                for (int i = 0; i < lines.Length; i++)
                {
                    string line = lines[i];                    
                    buffer++;
                    // Only the first chunk carries status and name; a 130-character description at
                    // width 60 gives three rows, the last two with blank status and name.
                    if (buffer == 1)
                        builder.AppendFormat(format, HealthStatus(item.Status), Left(item.Name, nameLen), line);
                    else
                        builder.AppendFormat(format, "", "", line);
                            
                }
            }
            // The closing asterisk row has the description width and no line break after it.
            builder.AppendFormat("".PadRight(descriptionLength,'*'));
            // Returns everything in the builder, including any text the caller had already put
            // there.
            return builder.ToString();
        }
        public string ToString(int nameLength, int descriptionLength)
        {

            return Write(new StringBuilder(), nameLength, descriptionLength);
        }
        public override string ToString()
        {

            return Write(new StringBuilder(), 20, 60);
        }

    }
}
