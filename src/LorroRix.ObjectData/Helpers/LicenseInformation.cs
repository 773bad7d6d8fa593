/*
 * Decides once per process which licensed features are enabled and how many simultaneous video and
 * audio recordings are allowed, based on the license data AtomSecurity reports. The static
 * constructor builds the single instance exposed by Instance. The private constructor derives the
 * WRX flag from the module's maximum user count, then fills the permission table by license level.
 * GetPermission answers lookups from that table and treats any permission the table lacks as
 * denied.
 */
using Atom.Core.Security;
using LorroRix.StaticData;
using System;
using System.Collections.Generic;

namespace LorroRix.ObjectData.Helpers
{
    /// <summary>
    /// Handling of License key.
    /// </summary>
    public sealed class LicenseInformation
    {
        #region Private fields


        /// <summary>
        /// Created by the static constructor, so the license is read the first time the class is
        /// used, and the results do not change afterward.
        /// </summary>
        private static readonly LicenseInformation InstanceObj;
        private bool _isWRXLicense;
        private Dictionary<int, bool> _permissionsDictionary;

        #endregion
        static LicenseInformation()
        {
            InstanceObj = new LicenseInformation();
        }

        private LicenseInformation()
        {
            var maxUserCount = AtomSecurity.GetModuleMaxUserCount(ApplicationModule.LorroRixWrxId);
            // maxUserCount is compared with null, so it is nullable: null or 0 gives false, and
            // only a positive count such as 5 gives true. This flag is separate from the
            // RCWRXFeature permission, which every level below sets to false.
            _isWRXLicense = (maxUserCount != null) && (maxUserCount > 0);
            InitializePermissions();

        }


        public static LicenseInformation Instance { get { return InstanceObj; } }

        /// <summary>
        /// if this is a WRX license.
        /// </summary>
        public bool IsWrxLicense { get { return _isWRXLicense; 
        
        } }


        /// <summary>
        /// Max count of video which could be recorded on the same time 
        /// </summary>
        public int LimitVideoRecord { get; private set; }

        /// <summary>
        /// Max count of audio which could be recorded on the same time 
        /// </summary>
        public int LimitAudioRecord { get; private set; }

      
        /// <summary>
        /// The permission's int value is the key; a permission with no entry, or an empty table,
        /// returns false.
        /// </summary>
        public bool GetPermission(LorroRixPermissions permission)
        {
            bool checkGranted;
            if (_permissionsDictionary != null && _permissionsDictionary.TryGetValue((int)permission, out checkGranted))
            {
                return checkGranted;
            }
            return false; // Assume the permission is not there, thus is false
        }
        private void InitializePermissions()
        {
            _permissionsDictionary = new Dictionary<int, bool>();

            string licenseLevel = AtomSecurity.LicenseLevel;
            // A missing or empty level is treated as STARTER. A non-empty level that matches none
            // of the three names, such as "PRO", adds no entries and leaves both limits at 0, so
            // every GetPermission call returns false.
            if (String.IsNullOrEmpty(licenseLevel))
                licenseLevel = "STARTER";

            // Variated by license level
            if ("ADVANCED".Equals(licenseLevel, StringComparison.InvariantCultureIgnoreCase))
            {
                // ADVANCED is matched case-insensitively, so "advanced" also counts; every listed
                // permission is granted except RCWRXFeature, with up to 24 video and 32 audio
                // recordings.
                _permissionsDictionary[(int)LorroRix.StaticData.LorroRixPermissions.RCHeatmapWithZones] = true;
                _permissionsDictionary[(int)LorroRix.StaticData.LorroRixPermissions.RCCameraRecord] = true;
                _permissionsDictionary[(int)LorroRix.StaticData.LorroRixPermissions.RCCircuitPlanning] = true;
                _permissionsDictionary[(int)LorroRix.StaticData.LorroRixPermissions.RCGps] = true;
                _permissionsDictionary[(int)LorroRix.StaticData.LorroRixPermissions.RCCamera] = true;
                _permissionsDictionary[(int)LorroRix.StaticData.LorroRixPermissions.RCMicrophone] = true;
                _permissionsDictionary[(int)LorroRix.StaticData.LorroRixPermissions.RCTimesheetPlus] = true;
                _permissionsDictionary[(int)LorroRix.StaticData.LorroRixPermissions.RCWheelBasedSystem] = true;
                _permissionsDictionary[(int)LorroRix.StaticData.LorroRixPermissions.RCMicrophoneRecord] = true;

                _permissionsDictionary[(int)LorroRix.StaticData.LorroRixPermissions.RCWRXFeature] = false;
                _permissionsDictionary[(int)LorroRix.StaticData.LorroRixPermissions.RCDemo] = true;

                LimitVideoRecord = 24;
                LimitAudioRecord = 32;
            }
            else if ("STANDARD".Equals(licenseLevel, StringComparison.InvariantCultureIgnoreCase))
            {
                // STANDARD differs from ADVANCED only in denying RCCameraRecord, and it allows 1
                // video and 2 audio recordings.
                _permissionsDictionary[(int)LorroRix.StaticData.LorroRixPermissions.RCCameraRecord] = false;
                _permissionsDictionary[(int)LorroRix.StaticData.LorroRixPermissions.RCCamera] = true;
                _permissionsDictionary[(int)LorroRix.StaticData.LorroRixPermissions.RCCircuitPlanning] = true;
                _permissionsDictionary[(int)LorroRix.StaticData.LorroRixPermissions.RCGps] = true;
                _permissionsDictionary[(int)LorroRix.StaticData.LorroRixPermissions.RCHeatmapWithZones] = true;
                _permissionsDictionary[(int)LorroRix.StaticData.LorroRixPermissions.RCMicrophone] = true;
                _permissionsDictionary[(int)LorroRix.StaticData.LorroRixPermissions.RCTimesheetPlus] = true;
                _permissionsDictionary[(int)LorroRix.StaticData.LorroRixPermissions.RCWheelBasedSystem] = true;
                _permissionsDictionary[(int)LorroRix.StaticData.LorroRixPermissions.RCMicrophoneRecord] = true;

                _permissionsDictionary[(int)LorroRix.StaticData.LorroRixPermissions.RCWRXFeature] = false;
                _permissionsDictionary[(int)LorroRix.StaticData.LorroRixPermissions.RCDemo] = true;

                LimitVideoRecord = 1;
                LimitAudioRecord = 2;
            }
            else if ("STARTER".Equals(licenseLevel, StringComparison.InvariantCultureIgnoreCase)) // Starter is the worst, since not official license value.
            {
                // STARTER grants only RCCamera and allows no recordings.
                _permissionsDictionary[(int)LorroRix.StaticData.LorroRixPermissions.RCCameraRecord] = false;
                _permissionsDictionary[(int)LorroRix.StaticData.LorroRixPermissions.RCCamera] = true;
                _permissionsDictionary[(int)LorroRix.StaticData.LorroRixPermissions.RCCircuitPlanning] = false;
                _permissionsDictionary[(int)LorroRix.StaticData.LorroRixPermissions.RCGps] = false;
                _permissionsDictionary[(int)LorroRix.StaticData.LorroRixPermissions.RCHeatmapWithZones] = false;
                _permissionsDictionary[(int)LorroRix.StaticData.LorroRixPermissions.RCMicrophone] = false;
                _permissionsDictionary[(int)LorroRix.StaticData.LorroRixPermissions.RCTimesheetPlus] = false;
                _permissionsDictionary[(int)LorroRix.StaticData.LorroRixPermissions.RCWheelBasedSystem] = false;
                _permissionsDictionary[(int)LorroRix.StaticData.LorroRixPermissions.RCMicrophoneRecord] = false;

                _permissionsDictionary[(int)LorroRix.StaticData.LorroRixPermissions.RCWRXFeature] = false;
                _permissionsDictionary[(int)LorroRix.StaticData.LorroRixPermissions.RCDemo] = false;

                // These zero limits equal the unmatched-level case, so STARTER and an unknown
                // level differ only in RCCamera.
                LimitVideoRecord = 0;
                LimitAudioRecord = 0;
            }
        }

    }
}
