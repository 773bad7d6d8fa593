using System;
using System.Collections.Generic;

namespace Atom.Mvp
{
    /// <summary>
    /// Contains guid of parent
    /// </summary>
    public class ParentKey
    {
        /// <summary>
        /// Gets the list of parent key.
        /// </summary>
        private readonly IEnumerable<Guid> _parentKeys;

        /// <summary>
        /// Gets the condition.
        /// </summary>
        private readonly ParentKeyCondition _condition;

        /// <summary>
        /// Constructor for <see cref="ParentKey"/> with a ParentKeyCondition
        /// </summary>
        /// <param name="parentKeys"></param>
        /// <param name="condition"></param>
        public ParentKey(IEnumerable<Guid> parentKeys, ParentKeyCondition condition)
        {
            // The sequence is stored as given, not copied; if it is lazy, it is evaluated again on
            // each read of ParentKeys.
            _parentKeys = parentKeys;
            _condition = condition;
        }

        public IEnumerable<Guid> ParentKeys
        {
            get { return _parentKeys; }
        }

        public ParentKeyCondition Condition
        {
            get { return _condition; }
        }
    }
}
