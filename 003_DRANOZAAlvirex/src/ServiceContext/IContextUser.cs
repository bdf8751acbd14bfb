/*
 * A context user with a nullable Guid id, so a user can exist without one.
 */
using System;

namespace DRANOZA.Alvirex.ServiceContext
{
    public interface IContextUser
    {
        Guid? Id { get; }
    }
}
