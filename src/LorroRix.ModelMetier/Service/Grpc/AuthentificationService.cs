/*
 * Implements the server-side authentication hooks of a gRPC base class. Only an empty login with
 * an empty password is accepted, the Windows authentication value is used unchanged as the user
 * name, and no client is ever restricted. A client is turned away when its version is below either
 * the configured minimum or the server's own assembly version. The model that holds the configured
 * minimum is resolved from the MVP kernel on first use.
 */
using Atom.Network.Grpc.Server.Authentification;
using Atom.Network.Rpc;
using LorroRix.StaticData;

namespace LorroRix.ModelMetier.Service.Grpc
{
    public class AuthentificationService : AuthentServiceBase
    {
        private LorroRixModel _mdl;
        /// <summary>
        /// Resolved on first access and kept in _mdl, so later reads skip the kernel lookup.
        /// </summary>
        private LorroRixModel Mdl
        {
            get
            {
                if (_mdl is null)
                {
                    _mdl = Atom.Mvp.MvpKernel.GetInstance().Kernel.Resolve<LorroRixModel>(ServerLabel.GetInstance().Model);
                }
                return _mdl;
            }
        }

        public AuthentificationService()
        {
        }

        protected override string GetUserNameFromWindowsAuthentication(string windowsAuthenticationHash)
        {
            return windowsAuthenticationHash;
        }

        protected override bool ClientIsAllowToConnnect(string login, string password)
        {
            // The server holds no user accounts: only the built-in guest account (no login, no
            // password), the one every client signs in with, is accepted.
            return login == string.Empty && password == string.Empty;
        }

        protected override bool ClientIsGoodVersion(string numVersion, out string errMsg)
        {
            string minVersion = Mdl.SrvConfig.Config.MinimumVersion;
            string serverVersion = Atom.Core.AtomAssemblyInfo.AssemblyVersion;
            bool isMinVersion = Atom.Core.StringTools.IsVersionGreaterOrEqual(numVersion, minVersion, 3);
            bool isServerVersion = Atom.Core.StringTools.IsVersionGreaterOrEqual(numVersion, serverVersion, 3);
            // Both checks must pass: with minimum 2.1.0 and server 2.3.0, a 2.2.0 client meets the
            // minimum but is still refused.
            bool isGoodVersion = isMinVersion && isServerVersion;
            errMsg = null;
            if (!isGoodVersion)
            {
                errMsg = $"Your version {Atom.Core.StringTools.GetSimplifiedVersionString(numVersion, 3)} of LorroRix client is too old to be able to connect to the server version {Atom.Core.StringTools.GetSimplifiedVersionString(serverVersion, 3)}. " +
                 $"Please update your LorroRix client to a version greater or equal to {minVersion}.";
                Logger.Warn(errMsg);
            }
            return isGoodVersion;
        }

        protected override bool ClientIsRestricted(string login, string userName, string hostName, ClientInfoCategory category, out string errMsg)
        {
            // No client is restricted, so errMsg stays null.
            errMsg = null;
            return false;
        }

    }
}
