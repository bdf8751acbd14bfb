/*
 * Defers creating a value until it is first read, then returns the stored value; GetValue(true)
 * calls the constructor delegate again and replaces the stored value.
 */
using System;
namespace DRANOZA.Alvirex.Misc
{
    public class LazyNet20<T>
    {
        protected T m_Value = default(T);
        protected bool m_instantiated = false;
        private FuncNet20<T> m_ctor;
        public LazyNet20(FuncNet20<T> ctor)
        {
           m_ctor=ctor;
        }

        public T Value
        {
            get
            {
                return GetValue();
            }
        }

        public T GetValue(bool reset = false)
        {
            if (!m_instantiated || reset)
            {
                m_Value = m_ctor();
                m_instantiated = true;
            }
            return m_Value;
        }
    }
    

}
