// Stand-in for the third-party WPF map control: holds layers, data adapters and map items, and
// converts geographic points to map units with the Mercator projection; nothing is drawn.
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using DevExpress.Map;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/map", "DevExpress.Xpf.Map")]

namespace DevExpress.Map
{
    public abstract class CoordPoint { }
}

namespace DevExpress.Xpf.Map
{
    public class GeoPoint : CoordPoint
    {
        public GeoPoint() { }
        public GeoPoint(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class CoordPointCollection : ObservableCollection<CoordPoint> { }

    public struct MapUnit
    {
        public MapUnit(double x, double y) { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
    }

    public class StrokeStyle
    {
        public double Thickness { get; set; } = 1;
    }

    public class MapItem
    {
        public object Tag { get; set; }
        public int ZIndex { get; set; }
        public bool Visible { get; set; } = true;
    }

    public class MapShapeBase : MapItem
    {
        public Brush Stroke { get; set; }
        public Brush Fill { get; set; }
        public StrokeStyle StrokeStyle { get; set; }
        public bool EnableHighlighting { get; set; } = true;
    }

    public class MapPolyline : MapShapeBase
    {
        public CoordPointCollection Points { get; set; } = new();
        public bool IsGeodesic { get; set; }
    }

    public class MapCustomElement : MapItem
    {
        public CoordPoint Location { get; set; }
        public object Content { get; set; }
    }

    public class MapPushpin : MapItem
    {
        public CoordPoint Location { get; set; }
        public double Heading { get; set; }
    }

    public abstract class MapDataAdapterBase
    {
        public abstract IEnumerable<MapItem> DisplayItems { get; }
    }

    public class ListSourceDataAdapter : MapDataAdapterBase
    {
        public object DataSource { get; set; }
        public override IEnumerable<MapItem> DisplayItems => (DataSource as IEnumerable)?.OfType<MapItem>() ?? Enumerable.Empty<MapItem>();
        public void LoadData() { }
    }

    public class DataLoadedEventArgs : EventArgs { }

    public class ViewportChangedEventArgs : EventArgs
    {
        public GeoPoint TopLeft { get; set; }
        public GeoPoint BottomRight { get; set; }
    }

    public delegate void DataLoadedEventHandler(object sender, DataLoadedEventArgs e);
    public delegate void ViewportChangedEventHandler(object sender, ViewportChangedEventArgs e);

    public class LayerBase : Control { }

    public class VectorLayer : LayerBase
    {
        public MapDataAdapterBase Data { get; set; }
        public event DataLoadedEventHandler DataLoaded;
        public event ViewportChangedEventHandler ViewportChanged;
    }

    public class BingMapDataProvider
    {
        protected virtual bool ShouldShowInvalidKeyMessage => true;
    }

    [ContentProperty(nameof(Layers))]
    public class MapControl : Control
    {
        public ObservableCollection<LayerBase> Layers { get; } = new();
        /// <summary>
        /// Both zoom methods leave the map unchanged in this stub, while the library sets zoom and
        /// center so the items fit the view.
        /// </summary>
        public void ZoomToFit(IEnumerable<MapItem> items, double paddingFactor) { }
        public void ZoomToFitLayerItems(double paddingFactor) { }

        /// <summary>Mercator map units: x and y run from 0 to 1 over the world, y grows southwards.</summary>
        public MapUnit CoordPointToMapUnit(CoordPoint point)
        {
            // A CoordPoint that is not a GeoPoint throws InvalidCastException here.
            var g = (GeoPoint)point;
            double lat = g.Latitude * Math.PI / 180;
            return new MapUnit((g.Longitude + 180) / 360, 0.5 - Math.Log(Math.Tan(Math.PI / 4 + lat / 2)) / (2 * Math.PI));
        }

        public CoordPoint MapUnitToCoordPoint(MapUnit unit) =>
            new GeoPoint(Math.Atan(Math.Sinh(Math.PI * (1 - 2 * unit.Y))) * 180 / Math.PI, unit.X * 360 - 180);
    }
}
