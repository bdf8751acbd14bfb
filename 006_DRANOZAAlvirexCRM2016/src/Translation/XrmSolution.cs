/*
 * Wraps a CRM "solution" Entity and exposes its id and friendly name read-only. The entity is
 * created on first access, and any assigned entity is given the "solution" logical name.
 */
using Microsoft.Xrm.Sdk;
using System;

namespace DRANOZA.Alvirex.CRM2016.Translation
{
    public class XrmSolution
    {
        public Entity Entity
        {
            get
            {
                entity = entity ?? new Entity("solution");
                return entity;
            }
            set
            {
                entity = value;
                entity.LogicalName = "solution";
            }
        }
        private Entity entity;
        public XrmSolution()
        {
            // Assigning through the setter overwrites this logical name with "solution".
            Entity = new Entity("soultion");
        }

        public XrmSolution(AttributeCollection attribs) : this()
        {
            Entity.Attributes = attribs;
        }



        public Guid Id
        {
            // Gives Guid.Empty when the entity has no solutionid attribute.
            get { return Entity.GetAttributeValue<Guid>("solutionid"); }
        }
        public string Name
        {
            get { return Entity.GetAttributeValue<string>("friendlyname");  }
        }

        public override string ToString()
        {
            return string.Format("{0} {1}", Name, Id);
        }
    }
}
