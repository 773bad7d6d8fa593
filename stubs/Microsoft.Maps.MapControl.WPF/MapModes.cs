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
