/*
 * Draws a circuit on a DevExpress map by setting the data sources of several layer adapters: a
 * closed outline, sector lines with text labels, speed-profile gradients, car pushpins,
 * trajectories and a highlighted run of GPS points. The public methods hand their layer work to
 * the control's Dispatcher; the clearing steps use the blocking Invoke, and most drawing uses
 * InvokeAsync. MoveCarAt fills the id-to-pushpin map that UpdateCarInfos later uses to move pins.
 * AddTrajectories builds the trajectory list once, and SelectTrajectory and SetVisibleTrajectory
 * restyle its items in place. Sector lines and speed profiles share SectorAdapter, so the later
 * call replaces the earlier drawing.
 */
using Atom.Core;
using Atom.Mvp.Wpf.Controls;
using DevExpress.Map;
using DevExpress.Xpf.Map;
using LorroRix.Client.ObjectData.ViewModel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace LorroRix.Client.View.Controls
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060:Supprimer le paramètre inutilisé", Justification = "<En attente>")]
    public partial class TrackControl
    {        
        /// <summary>
        /// Pushpins keyed by car Id. MoveCarAt fills this map and UpdateCarInfos looks pins up in
        /// it. ClearTrack, MoveCarAt and AddTrajectories empty it, together with _cars.
        /// </summary>
        private readonly Dictionary<long, MapPushpin> carPushpins;
        /// <summary>
        /// Collection bound to CarsAdapter. Whenever it is cleared and refilled, the adapter is
        /// detached, reattached and reloaded.
        /// </summary>
        private readonly ObservableCollection<MapItem> _cars;
        /// <summary>
        /// Thin stroke for trajectories that are not selected. These static instances are shared by
        /// every polyline that uses them.
        /// </summary>
        private readonly static StrokeStyle style1 = new StrokeStyle { Thickness = 2 };
        private readonly static StrokeStyle style2 = new StrokeStyle { Thickness = 3 };
        /// <summary>
        /// Thick stroke for the selected trajectory, paired with ZIndex 999 so that it draws above
        /// the others.
        /// </summary>
        private readonly static StrokeStyle styleSelected = new StrokeStyle { Thickness = 8 };

        /// <summary>
        /// Very thick stroke used by HighlightGpsPoints so that the indicated stretch stands out
        /// over the track.
        /// </summary>
        private readonly static StrokeStyle styleIndicator = new StrokeStyle { Thickness = 20 };        
        /// <summary>
        /// Trajectory polylines, built only when this list is null or empty. Later AddTrajectories
        /// calls rebind the same list, and the select and visibility methods change its items in
        /// place.
        /// </summary>
        private List<MapItem> trajectory;
        /// <summary>
        /// Name last matched by SelectTrajectory.
        /// </summary>
        private string selectedTrajectory;
        private List<MapItem> speedProfil;
        /// <summary>
        /// Corners of the last viewport reported by TrajectoryLayer; only
        /// TrajectoryLayer_ViewportChanged writes these fields.
        /// </summary>
        private GeoPoint startTrajectory;
        private GeoPoint endTrajectory;


        // Constructor
        public TrackControl()
        {
            InitializeComponent();


            carPushpins = new Dictionary<long, MapPushpin>();
            _cars = new ObservableCollection<MapItem>();
            // Binding the adapter here means car pushpins added later show up without another
            // DataSource assignment.
            CarsAdapter.DataSource = _cars;
        }

        public void AddKml(IEnumerable<CoordonneeGps> kmlDesc)
        {
            try
            {
                // ClearTrack runs synchronously, so every layer is empty before the new outline is
                // queued, even when the input turns out to be empty.
                ClearTrack();
                if (kmlDesc.IsNullOrEmpty())
                    return;
                CoordPointCollection coordPoints = [];
                GeoPoint[] coords = [.. kmlDesc.Select(p => new GeoPoint() { Latitude = p.Latitude, Longitude = p.Longitude })];
                foreach (var gp in coords)
                {
                    coordPoints.Add(gp);
                }
                // Appending the first point again closes the outline into a loop; points A, B, C
                // become A, B, C, A.
                coordPoints.Add(coords[0]);
                MapPolyline mapPolyline = new()
                {
                    Points = coordPoints,
                    StrokeStyle = new StrokeStyle { Thickness = 15 },
                    IsGeodesic = true,
                    EnableHighlighting = false,
                };

                // Queued without waiting, so the outline appears after ClearTrack's work has
                // completed.
                Dispatcher.InvokeAsync(() => SelectionAdapter.DataSource = new List<MapItem> { mapPolyline });
            }
            catch (Exception ex)
            {
            }
        }

        public void AddSectors(IEnumerable<MapSectorViewModel> sectors, byte opacity = 255)
        {
            try
            {
                // An empty input removes both the sector lines and their labels and returns at
                // once.
                if (sectors.IsNullOrEmpty())
                {
                    // Si la liste des secteurs est nulle ou vide, effacez la piste et sortez de la méthode
                    Dispatcher.Invoke(EffaceSecteurs);
                    return;
                }

                // Lines go to SectorAdapter and labels to SectorAdapterText; each visible sector
                // adds one item to each list.
                List<MapItem> lineItems = [];
                List<MapItem> textItems = [];

                // Fusionner les deux listes et itérer sur les éléments résultants
                foreach (MapSectorViewModel item in sectors)
                {

                    // Si le secteur est visible, que les coordonnées GPS ne sont pas nulles et que la liste des secteurs n'est pas nulle ou vide
                    if (item.IsVisible && !item.CoordGps.IsNullOrEmpty())
                    {
                        CoordPointCollection coordPoints = [];
                        GeoPoint? q = null;
                        // Default width for a sector drawn along its GPS points; the tick branch
                        // narrows it to 3.
                        double thickness = 11f;
                        CoordonneeGps first = item.CoordGps.First();
                        CoordonneeGps last = item.CoordGps.Last();
                        // A sector with no end distance, or with equal start and end distances, is
                        // drawn as a short tick across the track at its first GPS point. The
                        // direction comes from the line joining its first and last points.
                        if (item.SectorDistanceEnd == 0 || item.SectorDistanceStart == item.SectorDistanceEnd)
                        {
                            GeoPoint sector, geoPoint2, geoPoint3;
                            GeoPoint firstGeoPoint = new() { Latitude = first.Latitude, Longitude = first.Longitude };
                            GeoPoint lastGeoPoint = new() { Latitude = last.Latitude, Longitude = last.Longitude };
                            // GetSectors returns three points on the first-to-last line: 0.00015
                            // degrees on either side of the first point and 1.2 times that
                            // distance behind it.
                            GetSectors(Map, firstGeoPoint, lastGeoPoint, out sector, out geoPoint2, out geoPoint3);
                            // Rotating those points by 90 degrees around the first point turns
                            // them across the track. The first two become the tick's ends, and the
                            // third becomes the label position just beyond one end.
                            GeoPoint geoPoint = GetPointInRotation(Map, 90, sector, firstGeoPoint);
                            GeoPoint geoPoint4 = GetPointInRotation(Map, 90, geoPoint2, firstGeoPoint);
                            q = GetPointInRotation(Map, 90, geoPoint3, firstGeoPoint);

                            
                            coordPoints.Add(geoPoint);
                            coordPoints.Add(geoPoint4);



                            thickness = 3f;
                        }
                        else
                        {
                            int iMiddle = 0;
                            GeoPoint[] coords = [.. item.CoordGps.Select(p => new GeoPoint() { Latitude = p.Latitude, Longitude = p.Longitude })];
                            // The label goes on the point at or after the middle. For 10 points,
                            // middle is 5 and the fifth point (index 4) is used. For one point,
                            // middle is 0 and the first point is used.
                            int middle = coords.Length / 2;
                            foreach (var gp in coords)
                            {
                                coordPoints.Add(gp);
                                // The label is moved 0.0003 degrees of longitude away from the
                                // prime meridian so that it sits beside the line. At longitude
                                // 2.35 it goes to 2.3503, and at -1.5 it goes to -1.5003. In both
                                // branches q ends up set, so every label has a location.
                                if (++iMiddle >= middle && q == null)
                                {
                                    double sign = gp.Longitude > 0 ? 1 : -1;
                                    q = new GeoPoint(gp.Latitude, (gp.Longitude + sign * 0.0003));
                                }                                
                            }
                        }
                        // Créer une nouvelle ligne compréhensible par le contrôle Map de DevExpress
                        Color color = (Color)ColorConverter.ConvertFromString(item.SectorStartColor);
                        // The string's alpha is replaced by the opacity argument; the default of
                        // 255 gives an opaque line and label.
                        color.A = opacity;
                        SolidColorBrush colorbrush = new SolidColorBrush(color);


                        lineItems.Add(new MapPolyline
                        {
                            Points = coordPoints,
                            Stroke = colorbrush,
                            StrokeStyle = new StrokeStyle { Thickness = thickness },
                            IsGeodesic = true,
                            EnableHighlighting = false,
                            Tag = item
                        });


                        // The label is filled with the sector colour and outlined in black or
                        // white, chosen by InverseColorGetNeedBlackText for contrast.
                        textItems.Add(new MapCustomElement
                        {
                            Location = q,
                            Content = new OutlinedTextControl()
                            {
                                Bold = true,
                                FontSize = 16,
                                Margin = new Thickness(2),
                                Text = item.SectorName ?? string.Empty,
                                Fill = colorbrush,
                                StrokeThickness = 1,
                                Stroke = new SolidColorBrush(InverseColorGetNeedBlackText(color)),
                            },
                            Tag = item
                        });

                    }
                }                


                // Mettre à jour les données du contrôle Map pour afficher la piste
                Dispatcher.InvokeAsync(() =>
                {
                    // Both sources are set in one dispatcher callback so that the lines and labels
                    // change together.
                    SectorAdapter.DataSource = lineItems;
                    SectorAdapterText.DataSource = textItems;
                });
            }
            catch (Exception ex) { }
        }

        public void ClearTrack()
        {

            // Invoke blocks until the UI thread has emptied the layers; AddKml depends on this
            // before it builds the outline.
            Dispatcher.Invoke(() =>
            {
                SelectionAdapter.DataSource = null;
                IndicatorAdapter.DataSource = null;
                TrajectoryAdapter.DataSource = null;
                SectorAdapterText.DataSource = null;
                SectorAdapter.DataSource = null;
                // CarsAdapter is detached before _cars is cleared and then rebound and reloaded,
                // so the layer picks up the now empty collection.
                CarsAdapter.DataSource = null;

                carPushpins.Clear();                
                _cars.Clear();
                CarsAdapter.DataSource = _cars;
                CarsAdapter.LoadData();
            });
        }

        public void AddSpeedProfil(IEnumerable<MapSectorViewModel> sectors)
        {
            try
            {
                if (sectors.IsNullOrEmpty())
                {
                    // Only SectorAdapter is cleared, so any sector labels stay on the map.
                    Dispatcher.Invoke(EffaceSpeedProfil);
                    return;
                }


                List<MapItem> speedProfil = [];
                foreach (MapSectorViewModel item in sectors)
                {
                    // Si le secteur est visible, que les coordonnées GPS ne sont pas nulles et que la liste des secteurs n'est pas nulle ou vide
                    if (item.IsVisible && !item.CoordGps.IsNullOrEmpty())
                    {
                        CoordPointCollection coordPoints = [];
                        GeoPoint? q = null;
                        double thickness = 5f;
                        CoordonneeGps first = item.CoordGps.First();
                        CoordonneeGps last = item.CoordGps.Last();
                        int iMiddle = 0;
                        // The midpoint label position is computed the same way as in AddSectors,
                        // but only the polyline is added to the map.
                        GeoPoint[] coords = [.. item.CoordGps.Select(p => new GeoPoint() { Latitude = p.Latitude, Longitude = p.Longitude })];
                        int middle = coords.Length / 2;
                        foreach (var gp in coords)
                        {
                            coordPoints.Add(gp);
                            if (++iMiddle >= middle && q == null)
                            {
                                double sign = gp.Longitude > 0 ? 1 : -1;
                                q = new GeoPoint(gp.Latitude, (gp.Longitude + sign * 0.0003));
                            }
                        }


                        Color startColor = (Color)ColorConverter.ConvertFromString(item.SectorStartColor);
                        Color endColor = (Color)ColorConverter.ConvertFromString(item.SectorEndColor);
                        // Angle 0 runs the gradient horizontally from SectorStartColor to
                        // SectorEndColor, so a sector's colour shifts from one to the other across
                        // the map.
                        LinearGradientBrush lightningbrush = new(startColor, endColor, 0);
                        speedProfil.Add(new MapPolyline
                        {
                            Points = coordPoints,
                            Fill = lightningbrush,
                            Stroke = lightningbrush,
                            StrokeStyle = new StrokeStyle { Thickness = thickness },
                            IsGeodesic = true,
                            EnableHighlighting = false,
                            Tag = item
                        });
                    }
                }


                // Mettre à jour les données du contrôle Map pour afficher la piste
                Dispatcher.InvokeAsync(() => SectorAdapter.DataSource = speedProfil);
            }
            catch (Exception ex) { }
        }

        public void MoveCarAt(IEnumerable<MapCarViewModel> cars)
        {
            // Every layer is cleared before the pushpins are rebuilt, so showing cars removes the
            // outline, sectors and trajectories.
            Dispatcher.Invoke(() =>
            {
                SelectionAdapter.DataSource = null;
                IndicatorAdapter.DataSource = null;
                TrajectoryAdapter.DataSource = null;
                SectorAdapterText.DataSource = null;
                SectorAdapter.DataSource = null;
                CarsAdapter.DataSource = null;

                carPushpins.Clear();                
                _cars.Clear();


                // Each car gets a pushpin at its position, kept by id for UpdateCarInfos.
                foreach (var car in cars)
                {
                    var pin = new MapPushpin { Location = new GeoPoint(car.GeoPosition.Latitude, car.GeoPosition.Longitude), Tag = car };
                    // With duplicate ids, the dictionary keeps only the last pin, but every pin is
                    // still added to _cars and drawn.
                    carPushpins[car.Id] = pin;
                    _cars.Add(pin);
                }                
                // Rebinding and LoadData make the new pins appear; UpdateCarInfos later moves
                // these same pin objects.
                CarsAdapter.DataSource = _cars;
                CarsAdapter.LoadData();
            });
        }

        public void UpdateCarInfos(IEnumerable<MapCarViewModel> carUpdated)
        {
            if (carUpdated.IsNullOrEmpty())
                return;
            foreach (var item in carUpdated)
            {
                // Ids without a pin from the last MoveCarAt call are skipped, and only the
                // location of a known pin changes.
                if (carPushpins.TryGetValue(item.Id, out var car))
                {
                    // Each move is queued separately; the lambda captures this iteration's car and
                    // item.
                    Dispatcher.InvokeAsync(() =>
                    {
                        car.Location = new GeoPoint { Latitude = item.GeoPosition.Latitude, Longitude = item.GeoPosition.Longitude };
                    });
                }
            }
        }

        public void AddTrajectories(IEnumerable<MapTrajectoryViewModel> trajectories)
        {
            Dispatcher.Invoke(() =>
            {
                SelectionAdapter.DataSource = null;
                IndicatorAdapter.DataSource = null;
                TrajectoryAdapter.DataSource = null;
                SectorAdapterText.DataSource = null;
                SectorAdapter.DataSource = null;
                CarsAdapter.DataSource = null;

                carPushpins.Clear();
                _cars.Clear();
                CarsAdapter.DataSource = _cars;
                CarsAdapter.LoadData();
                // The list is built only the first time. Later calls reattach the existing
                // polylines and ignore the trajectories argument.
                if (trajectory == null || !trajectory.Any())
                {
                    trajectory = [];

                    foreach (var v in trajectories)
                    {
                        CoordPointCollection sectorPoints = [];
                        foreach (var value in v.Values)
                            sectorPoints.Add(new GeoPoint(value.CoordGps.Latitude, value.CoordGps.Longitude));
                        // Every trajectory is drawn in blue; Sectors sets its stroke, visibility
                        // and z-order from the view model's flags.
                        Sectors(Brushes.Blue, sectorPoints, v);
                    }
                    TrajectoryAdapter.DataSource = trajectory;
                    TrajectoryAdapter.LoadData();
                    // The text adapter is bound only when the list is built, so the else branch
                    // rebinds just TrajectoryAdapter.
                    TrajectoryTextAdapter.DataSource = trajectory;
                    TrajectoryTextAdapter.LoadData();
                }
                else
                {
                    TrajectoryAdapter.DataSource = trajectory;
                    TrajectoryAdapter.LoadData();
                }
            });
        }

        public void SelectTrajectory(string trajectoryName)
        {
            // The check runs on the calling thread before any UI work is queued; with no
            // trajectories nothing happens.
            if (trajectory.IsNullOrEmpty())
                return;
            Dispatcher.InvokeAsync(() =>
            {
                foreach (var c in trajectory)
                {
                    if (c is MapShapeBase shape && c.Tag is MapTrajectoryViewModel v)
                    {
                        // Names are compared exactly. Every trajectory with a matching name is
                        // raised to ZIndex 999 with the thick stroke.
                        if (v.Name == trajectoryName)
                        {
                            selectedTrajectory = trajectoryName;
                            shape.StrokeStyle = styleSelected;
                            c.ZIndex = 999;
                        }
                        else
                        {
                            // Unselected trajectories return to the thin stroke.
                            shape.StrokeStyle = style1;
                            c.ZIndex = 0;
                        }
                    }
                }
            });
        }

        public void SetVisibleTrajectory(IEnumerable<string> visibleTrajectories)
        {
            if (trajectory.IsNullOrEmpty())
                return;
            Dispatcher.InvokeAsync(() =>
            {
                foreach (var c in trajectory)
                {
                    if (c.Tag is MapTrajectoryViewModel t)
                    {
                        // Trajectories whose names are not in the set are hidden, so an empty set
                        // hides them all. Polylines without a trajectory tag are left unchanged.
                        c.Visible = visibleTrajectories.Contains(t.Name);
                    }
                }
            });
        }

        public void HighlightGpsPoints(List<CoordonneeGps> gps)
        {
            Dispatcher.InvokeAsync(() =>
            {
                // The null or empty check runs inside the callback; in that case the indicator
                // layer is cleared.
                if (gps.IsNullOrEmpty())
                {
                    IndicatorAdapter.DataSource = null;
                    return;
                }
                CoordPointCollection coordPoints = [];
                foreach (var point in gps)
                {
                    coordPoints.Add(new GeoPoint(point.Latitude, point.Longitude));
                }
                // All given points form one polyline in list order, so a highlight of non-adjacent
                // points joins them with straight segments.
                IndicatorAdapter.DataSource = new List<MapItem>
                {
                    new MapPolyline
                    {
                        Points = coordPoints,
                        StrokeStyle = styleIndicator,
                        IsGeodesic = true,
                        EnableHighlighting = false,
                    }
                };
            });
        }

        /// <summary>
        /// Rotates the anchor point around the to point by angle degrees in the map's projected
        /// units. For 90 degrees, an offset of (1, 0) from the centre becomes (0, 1), so a segment
        /// along the track ends up across it.
        /// </summary>
        private GeoPoint GetPointInRotation(MapControl m, float angle, GeoPoint anchor, GeoPoint to)
        {
            double cos = Math.Cos((angle * Math.PI) / 180d);
            double sin = Math.Sin((angle * Math.PI) / 180d);

            // Pour utiliser la fonction sin et cos en 2d il faut commencer par transformer les points sous forme de map unit
            MapUnit mu1 = m.CoordPointToMapUnit(anchor);
            // The rotation is done in map units, not raw degrees, so the projection does not skew
            // the angle.
            MapUnit mu2 = m.CoordPointToMapUnit(to);

            var MapUnitResult = new MapUnit((mu1.X - mu2.X) * cos - (mu1.Y - mu2.Y) * sin + mu2.X, (mu1.X - mu2.X) * sin + (mu1.Y - mu2.Y) * cos + mu2.Y);
            // The rotated map unit is converted back to a geographic point for the map items.
            return m.MapUnitToCoordPoint(MapUnitResult) as GeoPoint;
        }
        private void GetSectors(MapControl m, GeoPoint firstPoint, GeoPoint middlePoint, out GeoPoint sector, out GeoPoint geoPoint2, out GeoPoint geoPoint3)
        {
            // When both points share a longitude, the line is vertical and the steps run along
            // the latitude.
            if (middlePoint.Longitude == firstPoint.Longitude)
            {
                sector = new(firstPoint.Latitude + 0.00015d, firstPoint.Longitude);
                geoPoint2 = new(firstPoint.Latitude - 0.00015d, firstPoint.Longitude);
                geoPoint3 = new(firstPoint.Latitude - 1.2 * 0.00015d, firstPoint.Longitude);
                return;
            }
            // The line through the two points is treated as latitude = a * longitude + b in degree
            // space.
            double a = (middlePoint.Latitude - firstPoint.Latitude) / (middlePoint.Longitude - firstPoint.Longitude);
            double b = firstPoint.Latitude - a * firstPoint.Longitude;
            // This step keeps each point 0.00015 degrees from the first point along the line. With
            // a = 0, deltay is 0.00015; with a = 1, it is about 0.000106 in both longitude and
            // latitude, giving the same distance.
            double deltay = 0.00015d / Math.Sqrt(a * a + 1);

            double X1 = firstPoint.Longitude + deltay;
            double Y1 = a * X1 + b;
            sector = new(Y1, X1);

            double X2 = firstPoint.Longitude - deltay;
            double Y2 = a * X2 + b;
            geoPoint2 = new(Y2, X2);


            // The third point lies 1.2 times as far out as the others, on the same side as
            // geoPoint2; AddSectors rotates it to use as the tick's label position.
            double X = firstPoint.Longitude - 1.2 * deltay;
            double Y = a * X + b;
            geoPoint3 = new(Y, X);
        }

        private void EffaceSecteurs()
        {
            SectorAdapter.DataSource = null; // Effacer les données liées à SectorAdapter
            SectorAdapterText.DataSource = null;
        }

        private void EffaceSpeedProfil()
        {
            SectorAdapter.DataSource = null;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Maintainability", "CA1502:Éviter la complexité excessive", Justification = "<En attente>")]
        private Color InverseColorGetNeedBlackText(Color color)
        {
            // Weighted gray level of the colour. Yellow (255, 255, 0) gives 226 and pure blue (0,
            // 0, 255) gives 29.
            int gris = Convert.ToInt32(color.R * 0.299 + color.G * 0.587 + color.B * 0.114);
            int inverser_gris = 255 - gris;
            // An inverted gray below 105 means a light colour and gives black; otherwise the
            // result is white. Yellow inverts to 29 and gets black, while blue inverts to 226 and
            // gets white.
            inverser_gris = inverser_gris < 105 ? 0 : 255;
            // The input alpha is kept, and the text is parsed as #AARRGGBB.
            return (Color)ColorConverter.ConvertFromString($"#{color.A:X2}{inverser_gris:X2}{inverser_gris:X2}{inverser_gris:X2}");
        }
        #region Trajectoires   
        private void Sectors(Brush brush, CoordPointCollection points, MapTrajectoryViewModel t)
        {
            // This adds to the trajectory field, so AddTrajectories must create the list before
            // calling it.
            trajectory.Add(new MapPolyline()
            {
                Points = points,
                Stroke = brush,
                StrokeStyle = t.IsSelected ? styleSelected : style1,
                IsGeodesic = true,
                EnableHighlighting = false,
                Visible = t.IsVisible,
                ZIndex = t.IsSelected ? 999 : 0,
                Tag = t
            });
        }

        /// <summary>
        /// Each time a layer finishes loading data, the view zooms to fit all layer items with a
        /// 0.15 padding.
        /// </summary>
        private void Map_LayerDataLoaded(object sender, DataLoadedEventArgs e)
    => Map.ZoomToFitLayerItems(0.15);
        private void Map_ZoomToLayers(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
            => ZoomF();

        void ZoomF()
        {
            // Only the outline from AddKml is used for this zoom; when the selection layer has no
            // items, the zoom command does nothing.
            if (SelectionLayer.Data?.DisplayItems != null)
            {
                Map.ZoomToFit(SelectionLayer.Data?.DisplayItems, 0.15);
                
            }
            
        }

        private void TrajectoryLayer_ViewportChanged(object sender, ViewportChangedEventArgs e)
        {
            // Records the viewport corners each time the trajectory layer's visible area changes.
            startTrajectory = e.TopLeft;
            endTrajectory = e.BottomRight;
        }
        #endregion
    }
}
