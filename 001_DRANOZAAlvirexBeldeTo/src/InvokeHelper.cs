using System;
using System.Linq;
using System.Reflection;

namespace DRANOZA.Alvirex
{
    /// <summary>
    /// Reaches the members of a host object (or of a type, for static members) by name, private
    /// ones included. Methods are matched by name and argument count, then by argument types.
    /// </summary>
    public class InvokeHelper
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        readonly object m_target;
        readonly Type m_type;

        public InvokeHelper(object target)
            : this(target, target.GetType())
        {
        }

        public InvokeHelper(object target, Type type)
        {
            m_target = target;
            m_type = type;
        }

        public InvokeHelper(Type type)
            : this(null, type)
        {
        }

        public object Invoke(string method, params object[] args)
        {
            args = args ?? new object[0];
            var candidates = m_type.GetMethods(All).Where(m => m.Name == method && m.GetParameters().Length == args.Length).ToList();
            var found = candidates.FirstOrDefault(m => m.GetParameters().Select((p, i) => Accepts(p.ParameterType, args[i])).All(ok => ok))
                ?? candidates.FirstOrDefault();
            if (found == null)
                throw new MissingMethodException(m_type.FullName, method);
            try
            {
                return found.Invoke(found.IsStatic ? null : m_target, args);
            }
            catch (TargetInvocationException ex)
            {
                throw ex.InnerException ?? ex;
            }
        }

        public object GetField(string name)
        {
            var field = m_type.GetField(name, All);
            if (field == null)
                throw new MissingFieldException(m_type.FullName, name);
            return field.GetValue(field.IsStatic ? null : m_target);
        }

        public object GetProperty(string name)
        {
            var property = m_type.GetProperty(name, All);
            if (property == null)
                throw new MissingMemberException(m_type.FullName, name);
            return property.GetValue(m_target, null);
        }

        static bool Accepts(Type parameterType, object arg)
        {
            if (parameterType.IsByRef)
                parameterType = parameterType.GetElementType();
            if (arg == null)
                return !parameterType.IsValueType || Nullable.GetUnderlyingType(parameterType) != null;
            return parameterType.IsInstanceOfType(arg);
        }
    }

    /// <summary>
    /// Calendar ids by name (a public copy of the framework's internal list); 0 is "not set".
    /// </summary>
    public enum CalendarId
    {
        GREGORIAN = 1,
        GREGORIAN_US = 2,
        HIJRI = 6,
        GREGORIAN_ME_FRENCH = 9,
        GREGORIAN_ARABIC = 10,
        GREGORIAN_XLIT_ENGLISH = 11,
        GREGORIAN_XLIT_FRENCH = 12,
        PERSIAN = 22
    }
}
