/*
 * Castle lifestyle manager that keeps the first instance it resolves and returns that instance on
 * later resolves. After Release clears it, the next resolve creates a new instance.
 */
using Castle.MicroKernel.Context;
using Castle.MicroKernel.Lifestyle;



namespace Atom.Mvp
{
    #region public class PresenterSingletonLifestyle
    /// <summary>
    /// PresenterSingletonLifestyle
    /// </summary>
    public class PresenterSingletonLifestyle : AbstractLifestyleManager
    {
        private object _instance;


        /// <summary>
        /// Constructor
        /// </summary>
        public PresenterSingletonLifestyle()
        {

        }

        /// <summary>
        /// disposes
        /// </summary>
        public override void Dispose()
        {

        }

        /// <summary>
        /// Resolves
        /// </summary>
        /// <param name="context"></param>
        /// <param name="releasePolicy"></param>
        /// <returns></returns>
        public override object Resolve(CreationContext context, Castle.MicroKernel.IReleasePolicy releasePolicy)
        {
           
            // Locking on the component activator makes concurrent first resolves share one created
            // instance.
            lock (ComponentActivator)
            {
               
                if (_instance == null) 
                {
                    _instance = base.Resolve(context, releasePolicy);
                }
            }
            return _instance;
        }

        /// <summary>
        /// released
        /// </summary>
        /// <param name="instance"></param>
        /// <returns></returns>
        public override bool Release(object instance)
        {
            // The argument is not compared with the cached instance, so any release clears the
            // cache before the base release runs.
            _instance = null;
            return base.Release(instance);
        }
    }
    #endregion
}
