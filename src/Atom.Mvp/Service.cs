using Atom.Core.Security;
using System;

namespace Atom.Mvp
{
    /// <summary>
    /// Dans une application MVP les données forment le modèle que l’on appellera ici le
    /// Model. Le modèle peut importer des données depuis une source externe, il peut
    /// même avoir plusieurs présentateurs. Ce qui ne change pas si l'implémentation du
    /// modèle change.
    /// </summary>
    [Castle.Core.Singleton]
    public abstract class Service<T> : MvpObject, IService where T : Model
    {
        /// <summary>
        /// Attribut dont il ne faut pas abuser
        /// </summary>
        private readonly T mdl;

        /// <summary>
        /// Throws when the security check fails, so no service can be built from a caller the check
        /// refuses.
        /// </summary>
        public Service()
        {
            if (!AtomSecurity.CheckSecurity(string.Empty))
            {
                throw new Exception("Service instance allowed only from the same assembly or from trusted assembly (\"pub code\" asigned to this method)!");
            }

            // The model is taken from the container at construction, so T must be registered
            // before any service that uses it is resolved.
            this.mdl = (T)Kernel.Resolve(typeof(T));
        }

        protected T Mdl { get { return this.mdl; } }
    }
}
