/*
 * Holds one constructor argument's name, value and declared type.
 */
using System;

namespace DRANOZA.Alvirex.DI
{
    public class ConstructorParameter
    {
        public string Name { get; set; }
        public Object Value { get; set; }
        public Type ParameterType { get; set; }
    }
}
