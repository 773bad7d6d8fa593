// Stand-in for the WPF map control library: the map modes a view can pick; nothing is drawn.
namespace Microsoft.Maps.MapControl.WPF
{
    public class MercatorMode { }

    public class AerialMode : MercatorMode
    {
        public AerialMode(bool labels) { Labels = labels; }
        public bool Labels { get; }
    }
}

namespace Microsoft.Maps.MapControl.WPF.Design
{
    /// <summary>Converts map mode names from markup; no markup uses it yet.</summary>
    public class MapModeConverter : System.ComponentModel.TypeConverter { }
}
