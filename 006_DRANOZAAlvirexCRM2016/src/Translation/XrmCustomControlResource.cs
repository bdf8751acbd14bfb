/*
 * Wraps a Dynamics CRM "customcontrolresource" Entity and exposes its attributes as typed
 * properties that read and write straight into the entity's attribute collection. The entity is
 * created on first access, and any entity assigned from outside is given that logical name. Copy
 * builds a new wrapper with the same attribute values but a fresh resource id.
 */
using Microsoft.Xrm.Sdk;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DRANOZA.Alvirex.CRM2016.Translation
{
    public class XrmCustomControlResource
    {
        public Entity Entity
        {
            get
            {
                // Creates the entity on first access, so the property getters and setters below
                // always have an entity to work on.
                entity = entity ?? new Entity("customcontrolresource");
                return entity;
            }
            set
            {
                entity = value;
                entity.LogicalName = "customcontrolresource";
            }
        }
        private Entity entity;


        public XrmCustomControlResource()
        {
            
        }

        public XrmCustomControlResource(AttributeCollection attribs) : this()
        {
            // Puts attribs in place of the new entity's attribute collection; the logical name
            // stays "customcontrolresource".
            Entity.Attributes = attribs;
        }

        public string Name
        {
            get{ return Entity.GetAttributeValue<string>("name"); }
            set { Entity.Attributes["name"] = value; }
        }
        public Guid? CustomControlId
        {
            get{ return Entity.GetAttributeValue<Guid?>("customcontrolid"); }
            set { Entity.Attributes["customcontrolid"] = value; }
        }

        public string Version
        {
            get { return Entity.GetAttributeValue<string>("version"); }
            set { Entity["version"] = value; }
        }

        public Guid? WebResourceId
        {
            get { return Entity.GetAttributeValue<Guid?>("webresourceid"); }
            set { Entity["webresourceid"] = value; }
        }

        public Guid? CustomControlResourceId
        {
            get { return Entity.GetAttributeValue<Guid?>("customcontrolresourceid"); }
            set
            {
                if (value != null)
                    Entity["customcontrolresourceid"] = value;
                else
                {
                    // A null value removes the attribute by rebuilding the collection without that
                    // key, so the attribute is left out entirely rather than stored as null.
                    var attrs = Entity.Attributes.Where(x => x.Key != "customcontrolresourceid").ToArray();
                    Entity.Attributes = new AttributeCollection();
                    Entity.Attributes.AddRange(attrs);

                }
            }
        }

        public XrmCustomControlResource Copy()
        {
            var entity = new Entity();
            // Copies each value into the new entity by assignment, so reference-type values such
            // as EntityReference objects are shared with the source.
            foreach (var item in this.Entity.Attributes.ToList())
            {
                entity[item.Key] = item.Value;
            }
            // An empty Id and a new customcontrolresourceid make the copy a separate record, and
            // webresourceidunique is cleared on it.
            entity.Id = Guid.Empty;
            entity.LogicalName = Entity.LogicalName;
            entity["customcontrolresourceid"] = Guid.NewGuid();
            entity["webresourceidunique"] = null;


            return new XrmCustomControlResource() { Entity = entity };
        }

        public override string ToString()
        {
            // A null Name formats as an empty string.
            return string.Format("{0}", Name);
        }
    }
}
