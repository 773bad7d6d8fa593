/*
 * Shows a surface chart of a Z grid sampled over X and Y using the DevExpress 3D chart, with a
 * second series drawn over it to highlight a rectangular selection. Callers set X, Y and Z (and
 * MinValue/MaxValue for limit scaling), then call Refresh, which rebuilds the surface points, the
 * color gradient and the selection overlay. The SelectionStart and SelectionEnd setters rebuild
 * only the overlay, from the same arrays. Left clicks on the chart are turned back into X/Y array
 * indices and reported through PointSelected, and the two radio buttons switch the color scale
 * between the data's own range and MinValue/MaxValue. The chart, series and radio buttons are
 * created once in the constructor, and every property goes through them.
 */
using Atom.Core;
using Atom.Core.Drawing;
using Atom.Core.EventArguments;
using Atom.Core.Numerics;
using DevExpress.Images;
using DevExpress.Utils;
using DevExpress.Utils.Extensions;
using DevExpress.Utils.Svg;
using DevExpress.Xpf.Charts;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Core.Native;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace Atom.Mvp.Wpf.Controls.Graph3D
{
    public class DxGraph3DWpf : UserControl
    {
        /// <summary>
        /// Raised after either scale radio button is clicked and the chart has been refreshed; the
        /// sender is the clicked radio button.
        /// </summary>
        public event EventHandler? ScaleChanged;
        /// <summary>
        /// Carries the X index and Y index of the clicked grid point and whether Ctrl was held, so
        /// handlers can add to a selection rather than replace it.
        /// </summary>
        public event EventHandler<EventArgsOneParameter<(int X, int Y, bool multipleChoice)>>? PointSelected;

        /// <summary>
        /// Inclusive corner of the highlighted rectangle, as an index into X (Point.X) and into Y
        /// (Point.Y). With both corners at (-1,-1) no index falls in range, so nothing is
        /// highlighted.
        /// </summary>
        System.Drawing.Point _selectionStart = new System.Drawing.Point(-1, -1);
        public System.Drawing.Point SelectionStart
        {
            get => _selectionStart;
            set
            {
                // Rebuilds only on a real change. UpdateSelection reads X and Z, so they must
                // already be set before this setter is used.
                if (_selectionStart != value)
                {
                    _selectionStart = value;
                    UpdateSelection();
                }
            }
        }

        System.Drawing.Point _selectionEnd = new System.Drawing.Point(-1, -1);
        public System.Drawing.Point SelectionEnd
        {
            get => _selectionEnd;
            set
            {
                if (_selectionEnd != value)
                {
                    _selectionEnd = value;
                    UpdateSelection();
                }
            }
        }

        /// <summary>
        /// The chart's single series storage holds _series and then _selectionSeries, so the
        /// overlay is drawn over the surface.
        /// </summary>
        Chart3DControl _chart;
        double[] _xData;
        double[] _yData;
        double[,] _zData;
        double _minValue;
        double _maxValue;
        public double[] X { get => _xData; set => _xData = value; }
        public double[] Y { get => _yData; set => _yData = value; }
        public double[,] Z { get => _zData; set => _zData = value; }
        public double MinValue { get => _minValue; set => _minValue = value; }
        public double MaxValue { get => _maxValue; set => _maxValue = value; }
        /// <summary>
        /// Grid built by CreateData as (X[i], Y[j], Z[i,j]). CreateColorStops scans it for the
        /// min/max range.
        /// </summary>
        public Point3D[,] Data { get; set; }

        Series3D _series;
        Series3D _selectionSeries;
        Series3DStorage _storage;
        RadioButton _rbParameterLimits;
        RadioButton _rbMinMaxValue;

        public bool ScaleToLimits
        {
            // Only the parameter-limits button is read, because the setter always keeps the two
            // buttons opposite.
            get => _rbParameterLimits.IsChecked.GetValueOrDefault();
            set
            {
                _rbParameterLimits.IsChecked = value;
                _rbMinMaxValue.IsChecked = !value;
            }
        }

        public bool ParameterLimitsEnabled
        {
            get => _rbParameterLimits.IsEnabled;
            set => _rbParameterLimits.IsEnabled = value;
        }

        public string? XAxisTitle
        {
            // X data are plotted on the chart's Y axis and Y data on its X axis, matching how the
            // click handler reads NumericYArgument back as the X value. So this title goes to the
            // chart's Y axis, and YAxisTitle to its X axis.
            get => (_chart.YAxis.Title as AxisTitle).Content as string;
            set => (_chart.YAxis.Title as AxisTitle).Content = value;
        }

        public string? YAxisTitle
        {
            get => (_chart.XAxis.Title as AxisTitle).Content as string;
            set => (_chart.XAxis.Title as AxisTitle).Content = value;
        }

        public System.Drawing.Color BackColor
        {
            set
            {
                // FromRgb drops the alpha channel, so the background is always opaque.
                // Legends.First() is the legend added in CreateContent.
                Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(value.R, value.G, value.B));
                _chart.Background = Background;
                _chart.Legends.First().Background = Background;
            }
        }

        public System.Drawing.Color ForeColor
        {
            set
            {
                Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(value.R, value.G, value.B));
                _chart.Foreground = Foreground;
                _chart.XAxis.Label.Foreground = Foreground;
                _chart.XAxis.Title.Foreground = Foreground;
                _chart.YAxis.Label.Foreground = Foreground;
                _chart.YAxis.Title.Foreground = Foreground;
                _chart.ZAxis.Label.Foreground = Foreground;
                _chart.Legends.First().Foreground = Foreground;
                _rbMinMaxValue.Foreground = Foreground;
                _rbParameterLimits.Foreground = Foreground;
            }
        }

        public System.Drawing.Color SelectionColor
        {
            set
            {
                // Replaces both the colorizer and the fill of the overlay series so markers and
                // surface share the new color. Any other view type is left unchanged.
                if (_selectionSeries.View is SurfaceSeriesView view)
                {
                    view.Colorizer = new SolidColorizer3D()
                    {
                        Brush = new SolidColorBrush(System.Windows.Media.Color.FromRgb(value.R, value.G, value.B))
                    };
                    view.FillStyle = new SolidFillStyle()
                    {
                        Brush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(value.R, value.G, value.B)),
                    };
                }
            }
        }

        public DxGraph3DWpf()
        {
            Focusable = true;
            Cursor = Cursors.Hand;
            // Builds the chart and radio buttons before any property can be used, since nearly all
            // of them dereference those fields.
            CreateContent();
        }

        /// <summary>
        /// Expects X, Y and Z to be set. Refresh checks they are non-empty before calling this.
        /// </summary>
        public void CreateData()
        {
            // BeginInit/EndInit batch the point replacement and color-stop changes into one chart
            // update.
            _chart.BeginInit();
            _series.BeginInit();

            // The grid is clipped to the smaller of each array and the matching Z dimension. For
            // example, 5 X values, 6 Y values and a 4×6 Z give a 4×6 grid, and X[4] is ignored.
            int xLength = Math.Min(_xData.Length, _zData.GetLength(0));
            int yLength = Math.Min(_yData.Length, _zData.GetLength(1));

            Data = new Point3D[xLength, yLength];

            SeriesPoint3DStorage pointModel = new SeriesPoint3DStorage();

            for (int i = 0; i < xLength; i++)
            {
                for (int j = 0; j < yLength; j++)
                {
                    Data[i, j] = new Point3D(_xData[i], _yData[j], _zData[i, j]);

                    // The Y value is passed as the argument and the X value as the numeric
                    // argument, which is why the axes appear swapped relative to the property
                    // names.
                    SeriesPoint3D point = new SeriesPoint3D(argument: _yData[j],
                                                            numericArgument: _xData[i],
                                                            value: _zData[i, j]);
                    pointModel.Points.Add(point);
                }
            }
            _series.PointSource = pointModel;

            // Must follow the loop, because it reads the freshly built Data when scaling to the
            // data range.
            CreateColorStops();

            _series.EndInit();
            _chart.EndInit();

            // Done after EndInit so the overlay is rebuilt against the same clipped grid as the
            // surface.
            UpdateSelection();
        }

        public void Refresh()
        {
            // Needs at least one Z row and at least two Z columns (upper bound of dimension 1
            // above 0). Otherwise the chart keeps its previous content.
            if (_xData != null && _xData.Length > 0 &&
                _yData != null && _yData.Length > 0 &&
                _zData != null && _zData.GetUpperBound(0) >= 0 && _zData.GetUpperBound(1) > 0)
            {
                CreateData();
            }
        }

        /// <summary>
        /// Called once from the constructor. It creates the chart, both series, the axes, the
        /// legend and the bottom-right panel with the two scale radio buttons and the reset-view
        /// button.
        /// </summary>
        private void CreateContent()
        {
            SvgImage imgReset;
            Image image;
            Button btt;
            Grid gridRadioBtts;

            Grid mainGrid = new Grid();
            _chart = new Chart3DControl();
            _chart.BorderThickness = new Thickness(0);
            _chart.Background = Background;
            _chart.Foreground = Foreground;

            _storage = new Series3DStorage();

            // Main series: a grid surface whose gradient fill is rebuilt by CreateColorStops. Its
            // legend and crosshair show the Z value.
            _series = new Series3D()
            {
                XArgumentScaleType = ScaleType.Numerical,
                YArgumentScaleType = ScaleType.Numerical,
                View = new SurfaceSeriesView()
                {
                    MarkerVisible = true,
                    MarkerModel = new Marker3DCubePointModel(),
                    Colorizer = new SolidColorizer3D() { Brush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Gray) },
                    FillStyle = new GradientFillStyle() { LegendTextPattern = "{V}" },
                    MarkerSize = 20,
                    VisualizationMode = SurfaceVisualizationMode.Grid,
                },
                CrosshairLabelPattern = "{V}",
            };

            // Overlay series: red, with larger markers (30 against 20) so highlighted points stand
            // out over the surface cubes. Its crosshair is disabled, so the crosshair reports the
            // main series.
            _selectionSeries = new Series3D()
            {
                XArgumentScaleType = ScaleType.Numerical,
                YArgumentScaleType = ScaleType.Numerical,
                View = new SurfaceSeriesView()
                {
                    MarkerVisible = true,
                    MarkerModel = new Marker3DCubePointModel(),
                    Colorizer = new SolidColorizer3D() { Brush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Red) },
                    FillStyle = new SolidFillStyle() { Brush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Red) },
                    MarkerSize = 30,
                },
                CrosshairEnabled = false,
            };

            _storage.Series.Add(_series);
            _storage.Series.Add(_selectionSeries);
            _chart.SeriesSource = _storage;
            // A transparent domain lets the control's background show behind the plot area.
            _chart.DomainBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Transparent);

            _chart.XAxis = new XAxis3D()
            {
                GridLinesMinorVisible = false,
                Label = new AxisLabel() { FontSize = 9 },
                Title = new AxisTitle() { FontSize = 11 },
            };

            _chart.YAxis = new YAxis3D()
            {
                GridLinesMinorVisible = false,
                Label = new AxisLabel() { FontSize = 9 },
                Title = new AxisTitle() { FontSize = 11 },
            };

            _chart.ZAxis = new ZAxis3D()
            {
                GridLinesMinorVisible = false,
                Interlaced = true,
                Label = new AxisLabel() { FontSize = 9 },
            };

            // Zero side margins make each axis end exactly at the data extents instead of padding
            // them.
            _chart.XAxis.ActualWholeRange.AutoSideMargins = false;
            _chart.XAxis.ActualWholeRange.SideMarginsValue = 0;
            _chart.YAxis.ActualWholeRange.AutoSideMargins = false;
            _chart.YAxis.ActualWholeRange.SideMarginsValue = 0;
            _chart.ZAxis.ActualWholeRange.AutoSideMargins = false;
            _chart.ZAxis.ActualWholeRange.SideMarginsValue = 0;

            _chart.Legends.Add(new Legend()
            {
                Visibility = Visibility.Visible,
                HorizontalPosition = HorizontalPosition.Right,
                VerticalPosition = VerticalPosition.Top,
                Background = Background,
                Foreground = Foreground,
            });

            _chart.EnableRuntimeRotation = true;
            _chart.EnableRuntimeScrolling = true;
            _chart.EnableRuntimeZooming = true;
            // Point picking happens on button release, so a drag that rotates or scrolls the chart
            // also ends here. The hit test then decides whether anything was hit.
            _chart.MouseLeftButtonUp += Chart_MouseLeftButtonUp;

            // Sets the initial camera through the same path as the reset button, so both start
            // from the same view.
            ResetRotationAndZoom();

            mainGrid.Children.Add(_chart);
            gridRadioBtts = new Grid()
            {
                RowDefinitions =
                {
                    new RowDefinition(),
                    new RowDefinition(),
                    new RowDefinition(),
                },
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Bottom,
            };

            _rbMinMaxValue = new RadioButton()
            {
                Foreground = Foreground,
            };
            Grid.SetRow(_rbMinMaxValue, 0);
            _rbMinMaxValue.Content = "Min/Max Value";
            _rbMinMaxValue.Margin = new Thickness(3);
            _rbMinMaxValue.HorizontalAlignment = HorizontalAlignment.Left;
            // The data-range scale is the default, so ScaleToLimits starts false.
            _rbMinMaxValue.IsChecked = true;
            _rbMinMaxValue.Click += RbMinMaxValue_Click;

            _rbParameterLimits = new RadioButton()
            {
                Foreground = Foreground,
            };
            Grid.SetRow(_rbParameterLimits, 1);
            _rbParameterLimits.Content = "Parameter Limits";
            _rbParameterLimits.Margin = new Thickness(3);
            _rbParameterLimits.HorizontalAlignment = HorizontalAlignment.Left;
            _rbParameterLimits.Click += RbParameterLimits_Click;

            // The reset icon is taken from the DevExpress image cache by id and rendered from SVG
            // for WPF.
            imgReset = DevExpress.Images.ImageResourceCache.Default.GetSvgImageById("reset")!;
            image = new Image()
            {
                Source = WpfSvgRenderer.CreateImageSource(imgReset, null, null, null, null, true),
            };

            btt = new Button()
            {
                Content = image,
                Background = new SolidColorBrush(Colors.Transparent),
                BorderThickness = new Thickness(0),
                Height = 24,
                Margin = new Thickness(3),
                ToolTip = "Reset view",
            };
            Grid.SetRow(btt, 2);
            btt.Click += BttRaz_Click;

            // Each child's row is set explicitly, so the order they are added here does not affect
            // their position.
            gridRadioBtts.Children.Add(_rbParameterLimits);
            gridRadioBtts.Children.Add(_rbMinMaxValue);
            gridRadioBtts.Children.Add(btt);

            mainGrid.Children.Add(gridRadioBtts);
            Content = mainGrid;
        }

        private void BttRaz_Click(object sender, RoutedEventArgs e)
        {
            ResetRotationAndZoom();
        }

        private void RbParameterLimits_Click(object sender, RoutedEventArgs e)
        {
            // Sets both buttons through ScaleToLimits, then Refresh recomputes the color stops
            // from MinValue/MaxValue before listeners are told.
            ScaleToLimits = true;
            Refresh();
            ScaleChanged?.Invoke(sender, e);
        }

        private void RbMinMaxValue_Click(object sender, RoutedEventArgs e)
        {
            // Same sequence as the limits button, but the color range is taken from the data.
            ScaleToLimits = false;
            Refresh();
            ScaleChanged?.Invoke(sender, e);

        }

        /// <summary>
        /// Restores the default orientation and clears the zoom and scroll that runtime rotation,
        /// zooming and scrolling may have changed.
        /// </summary>
        private void ResetRotationAndZoom()
        {
            _chart.ContentTransform = GetDefaultContentTransform();
            _chart.ZoomPercent = 100;
            _chart.HorizontalScrollPercent = 0;
            _chart.VerticalScrollPercent = 0;
        }

        private Transform3D GetDefaultContentTransform()
        {
            Transform3DGroup result = new Transform3DGroup();
            // Rotations of 134° about Y, 0° about Z and 45° about X, applied in that order, give
            // the default viewing angle.
            result.Children.Add(new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0, 1, 0), 134)));
            result.Children.Add(new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0, 0, 1), 0)));
            result.Children.Add(new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(1, 0, 0), 45)));

            return result;
        }

        private void CreateColorStops()
        {
            // Starting from the extreme opposites lets the first Z value replace both bounds in
            // the scan below.
            double minValue = double.MaxValue;
            double maxValue = double.MinValue;

            // With limits, MinValue/MaxValue are used as given, so Z values outside them fall
            // beyond the end stops.
            if (ScaleToLimits)
            {
                minValue = MinValue;
                maxValue = MaxValue;
            }
            else
            {
                for (int i = 0; i < Data.GetLength(0); i++)
                {
                    for (int j = 0; j < Data.GetLength(1); j++)
                    {
                        maxValue = Math.Max(maxValue, Data[i, j].Z);
                        minValue = Math.Min(minValue, Data[i, j].Z);
                    }
                }
            }

            // Cast to the GradientFillStyle created in CreateContent. Clearing first keeps
            // repeated refreshes from piling up stops.
            ColorStopCollection colorStops = ((_series.View as SurfaceSeriesView).FillStyle as GradientFillStyle).ColorStops;
            colorStops.Clear();

            float hue = 0.75f;
            // The first stop sits at the minimum with hue 0.75.
            System.Drawing.Color ahsl = GdiHelper.AHSL2ARGB(255, hue, 1f, 0.5f);
            System.Windows.Media.Color media = System.Windows.Media.Color.FromArgb(ahsl.A, ahsl.R, ahsl.G, ahsl.B);
            colorStops.Add(new ColorStop(media, AtomMath.RoundWithSignificativeNumber(minValue, 2)));

            double progress = maxValue - minValue;
            // Four intermediate stops at 20%, 40%, 60% and 80% of the range, with hues 1 − (0.15·i
            // + 0.25), i.e. 0.6, 0.45, 0.3 and 0.15. For min 10 and max 20 the stop values are 12,
            // 14, 16 and 18.
            for (int i = 1; i < 5; i++)
            {
                hue = (1 - (((float)(i * 0.2) * 0.75f) + 0.25f));
                ahsl = GdiHelper.AHSL2ARGB(255, hue, 1f, 0.5f);
                media = System.Windows.Media.Color.FromArgb(ahsl.A, ahsl.R, ahsl.G, ahsl.B);
                // Stop positions are passed through AtomMath.RoundWithSignificativeNumber with 2,
                // like both end stops.
                double valuePoint = progress * Convert.ToDouble(i / Convert.ToDouble(5)) + minValue;

                colorStops.Add(new ColorStop(media, AtomMath.RoundWithSignificativeNumber(valuePoint, 2)));
            }

            // The last stop at the maximum uses hue 1, giving six stops in total.
            hue = 1;
            ahsl = GdiHelper.AHSL2ARGB(255, hue, 1f, 0.5f);
            media = System.Windows.Media.Color.FromArgb(ahsl.A, ahsl.R, ahsl.G, ahsl.B);
            colorStops.Add(new ColorStop(media, AtomMath.RoundWithSignificativeNumber(maxValue, 2)));
        }

        private void Chart_MouseLeftButtonUp(object sender, MouseEventArgs e)
        {
            // Hit-tests at the mouse position relative to this control. Clicks outside any series
            // are ignored.
            Chart3DHitInfo info = _chart.CalcHitInfo(e.GetPosition(this));
            if (info != null && info.InSeries)
            {
                // Prefers the exact series point. On the surface between markers, it falls back to
                // the nearest series point.
                SeriesPoint3D point = info.SeriesPoint;
                if (point == null)
                    point = (info.AdditionalItem as SurfacePoint)?.NearestSeriesPoint;

                double xVal;
                double yVal;
                int xIndex;
                int yIndex;
                if (point != null)
                {
                    // Arguments are read back swapped to undo the swap made when the points were
                    // built. Exact equality works because the values come from the same arrays.
                    xVal = point.NumericYArgument;
                    yVal = point.NumericXArgument;
                    xIndex = _xData.IndexOf(d => d == xVal);
                    yIndex = _yData.IndexOf(d => d == yVal);
                }
                else
                {
                    // Without a series point, the values shown in the crosshair labels, found in
                    // the chart's template part, are used instead. Any missing part or label ends
                    // the handler silently.
                    Grid container = LayoutHelper.FindElementByName(_chart, "PART_CrosshairLabelsContainer") as Grid;
                    if (container == null || container.Children.Count == 0)
                        return;

                    ChartItemsControl? crosshairItems = container.Children[0] as ChartItemsControl;
                    if (crosshairItems != null && crosshairItems.Items.Count >= 3)
                    {
                        // Item 1 holds the X value and item 0 the Y value, again following the
                        // swapped axes.
                        if (crosshairItems.Items[1] is Crosshair3DAxisLabelItem xItem)
                        {
                            if (!double.TryParse(xItem.PresentationData.Text, out xVal))
                                return;
                        }
                        else
                            return;

                        if (crosshairItems.Items[0] is Crosshair3DAxisLabelItem yItem)
                        {
                            if (!double.TryParse(yItem.PresentationData.Text, out yVal))
                                return;
                        }
                        else
                            return;
                    }
                    else
                        return;

                    // Label text may be rounded, so matching uses a tolerance of one hundredth of
                    // the smallest gap between neighboring values. For example, X = {0, 0.5, 1.5}
                    // gives gaps 0.5 and 1.0, so the tolerance is 0.005.
                    double minDiffX = double.MaxValue;
                    for (int i = 0; i < _xData.Length - 1; i++)
                        minDiffX = Math.Min(minDiffX, Math.Abs(_xData[i] - _xData[i + 1]));

                    double minDiffY = double.MaxValue;
                    for (int i = 0; i < _yData.Length - 1; i++)
                        minDiffY = Math.Min(minDiffY, Math.Abs(_yData[i] - _yData[i + 1]));

                    xIndex = _xData.IndexOf(d => d.AreDoubleAlmostEqual(xVal, minDiffX / 100));
                    yIndex = _yData.IndexOf(d => d.AreDoubleAlmostEqual(yVal, minDiffY / 100));
                }

                // A negative index means no array value matched, so no event is raised.
                if (xIndex < 0 || yIndex < 0)
                    return;

                // Ctrl is read through the WinForms modifier-key state and passed on as the
                // multiple-choice flag.
                bool multipleChoice = System.Windows.Forms.Control.ModifierKeys.HasFlag(System.Windows.Forms.Keys.Control);
                PointSelected?.Invoke(this, new EventArgsOneParameter<(int, int, bool)>((xIndex, yIndex, multipleChoice)));

            }
        }

        /// <summary>
        /// Rebuilds the overlay from scratch with every clipped grid point whose indices lie inside
        /// the inclusive rectangle. For example, start (1,2) and end (3,4) give i = 1..3 and j =
        /// 2..4, i.e. 9 points, while a start beyond the end yields none.
        /// </summary>
        private void UpdateSelection()
        {
            _chart.BeginInit();
            _selectionSeries.BeginInit();
            int xLength = Math.Min(_xData.Length, _zData.GetLength(0));
            int yLength = Math.Min(_yData.Length, _zData.GetLength(1));

            SeriesPoint3DStorage pointModel = new SeriesPoint3DStorage();

            for (int i = 0; i < xLength; i++)
            {
                for (int j = 0; j < yLength; j++)
                {
                    if (i >= _selectionStart.X && i <= _selectionEnd.X &&
                        j >= _selectionStart.Y && j <= _selectionEnd.Y)
                    {
                        // Built with the same swapped arguments as the main series so the overlay
                        // lands exactly on the surface points.
                        SeriesPoint3D point = new SeriesPoint3D(argument: _yData[j],
                                                                numericArgument: _xData[i],
                                                                value: _zData[i, j]);
                        pointModel.Points.Add(point);
                    }
                }
            }
            _selectionSeries.PointSource = pointModel;

            _selectionSeries.EndInit();
            _chart.EndInit();
        }
    }
}
