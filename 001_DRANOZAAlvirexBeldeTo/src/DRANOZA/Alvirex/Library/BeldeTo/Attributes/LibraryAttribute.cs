/*
 * Defines five attributes that each hold one string in a private field that no shown member reads
 * back, so their value lives only in the constructor arguments recorded in metadata. RiderType,
 * RiderOptions, Rider and RideIf mark classes or methods; ModuleId marks an assembly.
 */
using System;

namespace DRANOZA.Alvirex.Library.BeldeTo.Attributes
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class RiderType : Attribute
    {
        private string m_Name;
        public RiderType(string name)
        {
            m_Name = name;
        }

        /// <summary>
        /// Stores an empty string, not null, so an argument-less use still leaves a non-null name.
        /// </summary>
        public RiderType()
        {
            m_Name = "";
        }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class RiderOptions : Attribute
    {
        private string m_Name;
        public RiderOptions(string name)
        {
            m_Name = name;
        }

        public RiderOptions()
        {
            m_Name = "";
        }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class Rider : Attribute
    {
        private string m_Name;
        public Rider(string name)
        {
            m_Name = name;
        }

        public Rider()
        {
            m_Name = "";
        }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class RideIf : Attribute
    {
        private string m_Name;
        public RideIf(string name)
        {
            m_Name = name;
        }

        public RideIf()
        {
            m_Name = "";
        }
    }

    [AttributeUsage(AttributeTargets.Assembly)]
    public class ModuleId : Attribute
    {
        private string m_ModuleId;
        public ModuleId(string Id)
        {
            // Id.ToString() on a string returns the same text, so a null Id throws
            // NullReferenceException here.
            m_ModuleId = Id.ToString();
        }
        public ModuleId()
        {
            // Without an argument the id becomes the text "-1".
            m_ModuleId = ((int)-1).ToString();
        }
    }
}
