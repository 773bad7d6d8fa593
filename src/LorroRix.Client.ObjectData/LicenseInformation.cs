/*
 * Exposes one shared instance that mirrors the license helper in LorroRix.ObjectData.
 */
namespace LorroRix.Client.ObjectData
{
    public sealed class LicenseInformation
    {
        private static readonly LicenseInformation _instance = new();
        private bool _isWRXLicense;

        private LicenseInformation()
        {
            // The flag is copied once, when the static instance is built, so later changes in the
            // helper are not seen here.
            _isWRXLicense = LorroRix.ObjectData.Helpers.LicenseInformation.Instance.IsWrxLicense;
        }
        public static LicenseInformation Instance
        {
            get
            {
                return _instance;
            }
        }
        public bool IsWrxLicense { get { return _isWRXLicense; } }

        /// <summary>
        /// The permission as the license read by LorroRix.ObjectData grants it.
        /// </summary>
        public bool GetPermission(LorroRix.StaticData.LorroRixPermissions permission) => LorroRix.ObjectData.Helpers.LicenseInformation.Instance.GetPermission(permission);
    }
}
