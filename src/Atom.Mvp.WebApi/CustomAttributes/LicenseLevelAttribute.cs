/*
 * Action filter that refuses an action with a 401 HttpResponseException when the process's license
 * level ranks below the level the attribute requires.
 */
using Atom.Core.Security;
using Microsoft.AspNetCore.Mvc.Filters;

namespace Atom.Mvp.WebApi.CustomAttributes
{
    public class LicenseLevelAttribute : ActionFilterAttribute
    {
        private readonly string _minimumLicenseLevel;

        public LicenseLevelAttribute(string minimumLicenseLevel)
        {
            _minimumLicenseLevel = minimumLicenseLevel;
        }

        public override void OnActionExecuting(ActionExecutingContext actionContext)
        {
            // An unset license counts as STARTER. A minimum of ADVANCED (2) against STANDARD (1)
            // throws, while an empty minimum never does.
            var licenseLevel = string.IsNullOrEmpty(LicenseLevel) ? "STARTER" : LicenseLevel;

            if (!string.IsNullOrEmpty(_minimumLicenseLevel) && GetLicenseLevel(_minimumLicenseLevel) > GetLicenseLevel(licenseLevel))
            {
                const string message = "Unauthorized api method.";
                throw new HttpResponseException(statusCode: 401, msg: message);
            }
        }

        private int GetLicenseLevel(string license)
        {
            if (string.IsNullOrWhiteSpace(license))
            {
                return 0;
            }

            // The match is case-insensitive, and unknown names rank 0 like STARTER.
            return license.ToUpperInvariant() switch
            {
                "STARTER" => 0,
                "STANDARD" => 1,
                "ADVANCED" => 2,
                _ => 0,
            };
        }

        /// <summary>
        /// The level is read from AtomSecurity once, when the type is initialized.
        /// </summary>
        private static readonly string LicenseLevel = AtomSecurity.LicenseLevel;
    }
}
