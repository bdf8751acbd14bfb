/*
 * Declares four attributes that store an optional text value. The three Rider attributes can be
 * placed on classes or methods and keep a name. ModuleId is placed on an assembly and keeps an id
 * as a string. Every value sits in a private field with no accessor, so reflection can detect that
 * an attribute is present but cannot read its name or id.
 */
using System;
using System.Collections
;

using System.Reflection;

using DRANOZA.Alvirex.Library;


namespace DRANOZA.Alvirex.Library.BeldeTo.Attributes
{
    [System.AttributeUsage((AttributeTargets.Class | AttributeTargets.Method))]
    public class RiderType : Attribute
    {
        /// <summary>
        /// Set by the constructors only; the parameterless form leaves it as an empty string.
        /// </summary>
        private String m_Name;

        public RiderType(String name)
        {
            m_Name = name;
        }

        public RiderType()
        {
            m_Name = "";
        }
    }

    [System.AttributeUsage((AttributeTargets.Class | AttributeTargets.Method))]
    public class RiderOptions : Attribute
    {
        private String m_Name;

        public RiderOptions(String name)
        {
            m_Name = name;
        }

        public RiderOptions()
        {
            m_Name = "";
        }
    }

    [System.AttributeUsage((AttributeTargets.Class | AttributeTargets.Method))]
    public class Rider : Attribute
    {
        private String m_Name;

        public Rider(String name)
        {
            m_Name = name;
        }

        public Rider()
        {
            m_Name = "";
        }
    }

    [System.AttributeUsage(AttributeTargets.Assembly)]
    public class ModuleId : Attribute
    {
        private string m_ModuleId;
        public ModuleId(string Id)
        {
            // Id is already a string, so ToString returns the same text; a null Id throws
            // NullReferenceException here.
            m_ModuleId = Id.ToString();
        }
        public ModuleId()
        {
            // (-1).ToString() yields "-1", so an attribute written without an argument records the
            // id "-1".
            m_ModuleId = (-1).ToString();
        }
    }

}
