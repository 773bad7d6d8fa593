/*
 * Checks the module ids declared by an IModuleAuthorizations object against a list of allowed
 * module ids that is fixed when the service is built. Each id goes through
 * AtomSecurity.CheckModuleAccess, and the method throws if any id fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Atom.Core.Security;

namespace Atom.Mvp
{
    public class ModuleAuthorizationService : IService
    {
        private List<Guid> _allowedModules;

        public ModuleAuthorizationService(List<Guid> allowedModules)
        {
            _allowedModules = allowedModules;
            // A null list becomes an empty one, so AllowedModules never hands null to the check.
            if (_allowedModules == null)
            {
                _allowedModules = new List<Guid>();
            }
        }

        public List<Guid> AllowedModules
        {
            get
            {
                return _allowedModules;
            }
        }

        public void CheckModule(IModuleAuthorizations authorizations)
        {
            var moduleIds = new List<Guid>();
            var moduleId = authorizations.ModuleId;
            // Guid.Empty in ModuleId means MultipleModulesId is used instead. When a single id is
            // set, that list is ignored.
            if (moduleId == Guid.Empty)
            {
                moduleIds.AddRange(authorizations.MultipleModulesId);
            }
            else
            {
                moduleIds.Add(moduleId);
            }

            // With no ids at all, nothing is checked and no exception is thrown.
            if (moduleIds.Count > 0)
            {
                if (moduleIds.Any(id => !AtomSecurity.CheckModuleAccess(id, AllowedModules)))
                {
                    throw new Exception("SecurityModules error");
                }
            }
        }
    }
}
