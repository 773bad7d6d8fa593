using System;

namespace Atom.Mvp
{
    /// <summary>
    /// Simple interface for object based on a MasterId / ItemId 
    /// </summary>
    public interface IParentIdItemId
    {
        /// <summary>
        /// Parent and item identifiers together locate an object.
        /// </summary>
        Guid ParentId { get; }

        Guid ItemId { get; }

    }
}
