/*
 * Holds per-context user and object data, creating a default CurrentUser and an empty
 * ObjectCollection lazily on first read.
 */
using System;
using DRANOZA.Alvirex.Types;
using DRANOZA.Alvirex.Collections;
using DRANOZA.Alvirex.Collections.Implementations.Net20;
using DRANOZA.Alvirex.Types.Reflection;

namespace DRANOZA.Alvirex.ServiceContext
{
    class CurrentUser : IContextUser
    {
        #region Properties
        public Guid? Id { get; set; }
        #endregion
    }

    public class ContextData : IContextData
    {
        IContextUser _user;
        IObjectCollection _objects;
        #region Properties
        public IContextUser User
        {
            // Setting User to null does not stick: the next read creates a fresh CurrentUser whose
            // Id is null.
            get
            {
                _user = _user ?? new CurrentUser();
                return _user;
            }
            set
            {
                _user = value;
            }
        }

        public IObjectCollection Objects
        {
            get
            {
                // Objects has no setter, so the collection made on first read is kept for the
                // object's lifetime.
                _objects = _objects ?? new ObjectCollection();
                return _objects;
            }
        }
        #endregion


    }
}
