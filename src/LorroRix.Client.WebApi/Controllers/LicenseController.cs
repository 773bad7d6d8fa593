using Atom.Mvp.WebApi;
using Asp.Versioning;
using Atom.Core.Security;
using Atom.Mvp.WebApi.CustomAttributes;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using LorroRix.Client.IService.Service;
using Swashbuckle.AspNetCore.Annotations;
using System.ComponentModel.DataAnnotations;
using System.Security.Cryptography;
using System.Xml.Serialization;

namespace LorroRix.Client.WebApi.Controllers
{
    [Produces("application/json")]
    [ApiVersion("1.0")]
    [Route("lorrorix/v{version:apiVersion}")]
    public class LicenseController : ApiControllerBase<ILorroRixClientModel>
    {
#region public methods

        /// <summary>
        /// Returns the licence tier as a number: 0 for STARTER, 1 for STANDARD, 2 for ADVANCED. A
        /// missing level counts as STARTER.
        /// </summary>
        [HttpGet]
        [Route("license")]
        [LicenseLevel("STARTER")]
        [SwaggerResponse(200, null, typeof(int))]
        public int GetLicense()
        {
            // We don't check license level here, we return it directly since whatever the license level, the user can access this endpoint to know its license level.
            string level = AtomSecurity.LicenseLevel?.ToUpper() ?? "STARTER";

            // Any unrecognised level maps to 0, the same number as STARTER, so callers cannot tell
            // the two apart.
            switch (level)
            {
                case "STARTER":
                    return 0;
                case "STANDARD":
                    return 1;
                case "ADVANCED":
                    return 2;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Returns the version of the Excel add-in shipped with the client, empty when it is absent.
        /// </summary>
        [HttpGet]
        [Route("ExcelAddinVersion")]
        [LicenseLevel("STARTER")]
        [SwaggerResponse(200, null, typeof(string))]
        public string GetExcelAddinVersion()
        {
            return Atom.Mvp.MvpKernel.GetInstance().Kernel.Resolve<IServiceExcelAddin>().GetExcelAddinVersion();
        }
#endregion
    }
}
