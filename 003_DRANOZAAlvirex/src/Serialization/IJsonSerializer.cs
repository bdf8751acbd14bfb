/*
 * JSON serialization contract. Settings are optional and null when omitted, and deserialization
 * works either through a generic type argument or through a Type passed at run time.
 */
using System;

namespace DRANOZA.Alvirex.Serialization
{
    public interface IJsonSerializer
    {
        string Serialize(object value, JsonSerializationSettings settings = null);

        /// <summary>
        /// Takes no settings argument.
        /// </summary>
        string Serialize2(object value);

        T Deserialize<T>(string value, JsonSerializationSettings settings = null);
        
        object Deserialize(Type type, string value, JsonSerializationSettings settings = null);
    }
    
    /// <summary>
    /// Explicit values keep each mode's number fixed even if members are reordered.
    /// </summary>
    public enum JsonSerializationTypeNameHandling
    {
        None = 0,
        Auto = 1,
        All = 2,
        Objects = 3,
        Arrays = 4,
    }
}
