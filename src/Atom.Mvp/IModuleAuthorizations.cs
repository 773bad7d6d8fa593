/*
 * Exposes one module id and a sequence of further module ids.
 */
using System;
using System.Collections.Generic;

namespace Atom.Mvp
{
    public interface IModuleAuthorizations
    {
        Guid ModuleId { get; }

        IEnumerable<Guid> MultipleModulesId { get; }

    }
}
