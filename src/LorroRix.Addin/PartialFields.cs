/*
 * Supplies the field declarations of the ribbon controller, the abstract menu base and eight
 * menus, each as another part of a partial class. The controller holds seven readonly service
 * references and the writable licence result. Each menu holds some of those same services. Five
 * menus also keep a parameters object and a string-to-string field mapping dictionary, while
 * ConfigMenu keeps a parameters object alone.
 */
using Atom.Office.AddIn;
using Atom.Office.AddIn.Utils;
using LorroRix.Addin.Services;

// The fields the ribbon controller and the menus set in their constructors (their other pieces).
namespace LorroRix.Addin
{
    public partial class LorroRixRibbonController
    {
        /// <summary>
        /// Readonly, so each service reference is fixed once the constructor has run; only
        /// IsValidLicense stays writable.
        /// </summary>
        private readonly ServiceCars _serviceCars;
        private readonly ServiceLaps _serviceLaps;
        private readonly ServiceStints _serviceStints;
        private readonly ServiceApiProxy _serviceApiProxy;
        private readonly AddInService _addInService;
        private readonly ServiceConfig _serviceConfig;
        private readonly ServiceSession _serviceSession;

        /// <summary>The add-in controller's licence result, copied in before the ribbon is built.</summary>
        public Result<int> IsValidLicense { get; set; }
    }
}

namespace LorroRix.Addin.MenuGui
{
    public abstract partial class LorroRixMenuBase
    {
        /// <summary>
        /// Private to the abstract base, so a subclass cannot read it and would need a field of its
        /// own.
        /// </summary>
        private readonly AddInService _addInService;
    }

    public partial class LicenseMenu
    {
        private readonly string _errorMessage;
        private readonly AddInService _addInService;
    }

    public partial class ConfigMenu
    {
        /// <summary>
        /// Not readonly, unlike the service fields, so this parameters object can be replaced after
        /// construction; the same holds for the other menus' parameters fields.
        /// </summary>
        private ConfigMenuParameters _menuParameters;
        private readonly AddInService _addInService;
        private readonly ServiceSession _serviceSession;
    }

    public partial class RefreshMenu
    {
        private readonly AddInService _addInService;
        private readonly ServiceSession _serviceSession;
    }

    public partial class CarsMenu
    {
        private CarsMenuParameters _menuParameters;
        private readonly ServiceCars _serviceCars;
        private readonly ServiceSession _serviceSession;
        /// <summary>
        /// Readonly fixes only the dictionary reference; entries can still be added, changed or
        /// removed after construction.
        /// </summary>
        private readonly Dictionary<string, string> _fieldsMappings;
    }

    public partial class LapsMenu
    {
        private LapsMenuParameters _menuParameters;
        private readonly ServiceCars _serviceCars;
        private readonly ServiceLaps _serviceLaps;
        private readonly ServiceSession _serviceSession;
        private readonly Dictionary<string, string> _fieldsMappings;
    }

    public partial class CarResultsMenu
    {
        private CarResultsMenuParameters _menuParameters;
        private readonly ServiceCars _serviceCars;
        private readonly ServiceLaps _serviceLaps;
        private readonly ServiceSession _serviceSession;
        private readonly Dictionary<string, string> _fieldsMappings;
    }

    public partial class CarGapsMenu
    {
        private CarGapsMenuParameters _menuParameters;
        private readonly ServiceLaps _serviceLaps;
        private readonly ServiceSession _serviceSession;
        private readonly Dictionary<string, string> _fieldsMappings;
    }

    public partial class StintsMenu
    {
        private StintsMenuParameters _menuParameters;
        private readonly ServiceCars _serviceCars;
        private readonly ServiceStints _serviceStints;
        private readonly ServiceSession _serviceSession;
        private readonly Dictionary<string, string> _fieldsMappings;
    }
}
