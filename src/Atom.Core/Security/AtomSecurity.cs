using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;

namespace Atom.Core.Security
{
    /// <summary>
    /// Licence check of the applications. A licence is valid only once the licence server has
    /// granted it; no licence server is reachable from this build, so every activation is refused
    /// and every check fails: nothing here lets a check pass without a real licence.
    /// </summary>
    public static class AtomSecurity
    {
        private const string NoLicence = "No valid licence: the licence server refused the request.";

        public static string AppId { get; set; }
        public static bool AppFingerprintLicenseEnabled { get; set; }
        public static bool AppOfflineLicenseEnabled { get; set; }
        public static bool AppCloudLicenseEnabled { get; set; }
        public static DateTime AppReleaseDate { get; set; }
        public static bool AppTrialLicenseEnabled { get; set; }
        public static bool AppStarterLicenseAllowed { get; set; }
        public static bool AppIsLicenseActionReader { get; set; }
        public static bool AppIsLicenseActionWriter { get; set; }

        public static bool IsTrialLicenseValid => false;
        public static bool IsTrialLicenseExipred => false;
        public static bool IsCloudLicenseValid => false;
        public static bool IsFingerprintLicenseValid => false;
        public static bool IsReleaseAllowed => false;

        /// <summary>
        /// Level of the granted licence (STARTER, STANDARD, ADVANCED); null without a licence.
        /// </summary>
        public static string LicenseLevel => null;

        public static string LicenseKeyCloud => string.Empty;

        public static bool CheckSecurity(string securityString) => CheckSecurity(out _);

        public static bool CheckSecurity(out string errMsg)
        {
            errMsg = NoLicence;
            return false;
        }

        public static bool CheckModuleAccess(Guid moduleId, List<Guid> allowedModules) => false;

        public static int? GetModuleMaxUserCount(Guid moduleId) => null;

        public static string GetlicenseInfo() => NoLicence;

        public static bool ActivateCloudLicense(string licenceNumber, out string errMsg) => Refuse(out errMsg);
        public static bool DeactivateCloudLicense(out string errMsg) => Refuse(out errMsg);
        public static bool ActivateTrial(out string errMsg) => Refuse(out errMsg);
        public static bool ActivateStarter(out string errMsg) => Refuse(out errMsg);
        public static bool GenerateOfflineActivationRequest(string filePath, string licenceNumber, out string errMsg) => Refuse(out errMsg);
        public static bool ActivateOfflineLicense(string filePath, string licenceNumber, out string errMsg) => Refuse(out errMsg);
        public static bool DeactivateOfflineLicense(string filePath, string licenceNumber, out string errMsg) => Refuse(out errMsg);

        public static string GetFingerprintFilePath() => FingerprintFile.GetFilePath();

        public static void CreateFingerprint() => FingerprintFile.CreateFingerprint();

        /// <summary>
        /// Hash of a Windows identity, sent instead of the identity itself.
        /// </summary>
        public static string EncodeWindowsAuthentication(string value) => Hash(value ?? string.Empty);

        public static string GetCurrentUserSid()
        {
            return OperatingSystem.IsWindows() ? WindowsIdentity.GetCurrent().User?.Value ?? string.Empty : string.Empty;
        }

        private static bool Refuse(out string errMsg)
        {
            errMsg = NoLicence;
            return false;
        }

        private static string Hash(string value) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(value)));
    }
}
