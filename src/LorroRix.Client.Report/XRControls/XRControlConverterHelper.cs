/*
 * Converts WPF grid and chart controls into printable report controls. CreateXrTable builds a
 * landscape A4 report from the grid view and sets every cell's font and checkbox size. It then
 * rebuilds the page header with a title label and rewrites field paths by saving and reloading the
 * layout as XML. Finally it binds an object data source built from the grid's items and rewrites
 * Text expressions, either through the data source wrapper's report format or by replacing custom
 * column references with a GetCustomFieldValue call. CreateXrChart copies each WPF series into a
 * report series with a matching line or point view, then copies axis labels, titles, grid lines,
 * ranges and visible secondary Y axes, linking series to the secondary axis they used on screen.
 * Both public methods catch any exception and return it as a failed Result instead of throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using Atom.Core;
using DevExpress.Drawing.Printing;
using DevExpress.XtraCharts;
using DevExpress.XtraExport.Helpers;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using DevExpress.DataAccess.ObjectBinding;
using DevExpress.Xpf.Charts;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.Printing;
using DevExpress.XtraReports.ReportGeneration;
using LorroRix.Client.Report.Formats;
using LorroRix.Client.ObjectData.Interfaces;
using LorroRix.Client.ObjectData.ViewModel;
using DevExpress.Utils;
using DevExpress.XtraReports;
using DevExpress.XtraReports.Serialization;

namespace LorroRix.Client.Report.XRControls
{
    /// <summary>
    /// Helper class to convert a XRControlBase element to an devexpress xtracharts and xrtable.
    /// </summary>
    public static class XRControlConverterHelper
    {
        /// <summary>
        /// Convert a grid to a print table.
        /// </summary>
        /// <param name="gridCtrl">grid control to convert.</param>
        /// <returns>XrTable element.</returns>
        public static Result<XRControl> CreateXrTable(GridControl gridCtrl, string displayName, string title)
        {
            // Report generation, layout reloading and data source filling all run inside this try,
            // so an exception from any of them becomes a failed Result carrying its message.
            try
            {
                // A null grid is reported as a failed Result, not as an exception.
                if (gridCtrl == null)
                {
                    return Result.Fail<XRControl>("The grid is empty.");
                }

                // Because ReportUnit is HundredthsOfAnInch, the margins of 40 give 0.4 inch on the
                // left and right and none at the top or bottom.
                XtraGridReportLorroRix report = new XtraGridReportLorroRix()
                {
                    DisplayName = displayName,
                    Margins = new Margins(40, 40, 0, 0),
                    PaperKind = DXPaperKind.A4,
                    Landscape = true,
                    ReportUnit = ReportUnit.HundredthsOfAnInch,
                };

                // The grid's view is cast with "as", so a view that does not implement
                // IGridViewFactory for these wrapper types is passed as null. UsePrintAppearances
                // is False, and cell fonts are set explicitly in the loop below.
                ReportGenerationExtensions<ColumnWrapper, RowBaseWrapper>.Generate(
                report,
                gridCtrl.View as IGridViewFactory<ColumnWrapper, RowBaseWrapper>,
                new ReportGenerationOptions()
                {
                    AutoFitToPageWidth = DefaultBoolean.True,
                    PrintBandHeaders = DefaultBoolean.True,
                    PrintColumnHeaders = DefaultBoolean.True,
                    PrintGroupRows = DefaultBoolean.True,
                    UsePrintAppearances = DefaultBoolean.False,
                }, true);

                // Set font size for each table cell to prevent wrong font size.
                IEnumerable<XRTableCell> tableCells = report.AllControls<XRTableCell>();
                // The returned sequence is checked for null before the loop.
                if (tableCells != null)
                {
                    // A single Font instance is created once and assigned to every cell.
                    Font tableCellFont = new Font("Arial", 8f);
                    foreach (XRTableCell cell in tableCells)
                    {
                        cell.Font = tableCellFont;
                        // With CanGrow and CanShrink off, each cell keeps its generated height.
                        // WordWrap lets long text break across lines, and ShrinkOnly reduces the
                        // font when the wrapped text still does not fit.
                        cell.CanGrow = false;
                        cell.CanShrink = false;
                        cell.TextFitMode = TextFitMode.ShrinkOnly;
                        cell.WordWrap = true;

                        // Change size of checkbox to the size available in the table cell.
                        IEnumerable<XRCheckBox> xrCheckBoxes = cell.AllControls<XRCheckBox>();
                        // Each checkbox is resized to the full width and height of the cell that
                        // holds it.
                        if (xrCheckBoxes != null)
                        {
                            foreach (XRCheckBox chk in xrCheckBoxes)
                            {
                                XRControl chkbase = chk as XRControl;
                                chkbase.WidthF = cell.WidthF;
                                chkbase.HeightF = cell.HeightF;
                            }
                        }
                    }
                }

                // The page header band is expected to already hold the generated column header
                // table as its first control, because the next line reads Controls[0] without
                // checking the count.
                XRControl xrTitle = report.Bands[BandKind.PageHeader] as XRControl;

                // https://supportcenter.devexpress.com/ticket/details/X849463/cross-band-border-does-not-hide-pageheader-and-header-is-shown-on-all-following-side-pages
                // Note: We break the HeaderAsOwnerControl relation by creating a new table.
                XRControl table = xrTitle.Controls[0];
                // The title label is 500 report units wide, which is 5 inches with the unit set
                // above.
                XRLabel label = new XRLabel()
                {
                    Text = title,
                    WidthF = 500,
                    BackColor = Color.Transparent,
                    Font = new Font("Arial", 14, System.Drawing.FontStyle.Bold),
                };

                // Clearing the band also removes the header table, so the table is added back
                // after the label and ends up as the band's second control.
                xrTitle.BackColor = Color.Transparent;
                xrTitle.Controls.Clear();
                xrTitle.Controls.Add(label);
                xrTitle.Controls.Add(table);

                // The table is moved below the label with a 2-unit gap, and the band grows to hold
                // both. For example, a 30-unit label and a 25-unit table place the table at y = 32
                // and make the band 57 units high.
                table.LocationF = new PointF(0, label.HeightF + 2);
                xrTitle.HeightF = table.HeightF + label.HeightF + 2;

                // FixWrongFieldsBinding returns a new report loaded from an edited layout. If it
                // fails, the original report is kept with its field paths unchanged.
                Result<XtraGridReportLorroRix> result = FixWrongFieldsBinding(report);
                if (result.IsSuccess)
                {
                    report = result.Value;
                }

                // The wrapper is built from the grid's ItemsSource; a source that is not
                // IEnumerable is passed as null. The wrapper's DataSourceType becomes the type
                // exposed by the ObjectDataSource.
                ReportDataSourceWrapper rdsWrapper = new ReportDataSourceWrapper(gridCtrl.ItemsSource as IEnumerable);

                ObjectDataSource source = new ObjectDataSource();
                source.DataSourceType = rdsWrapper.DataSourceType;
                // The data source is named after the wrapped data type, with an empty-string
                // fallback.
                source.Name = rdsWrapper.DataSourceType.Name ?? string.Empty;
                source.Fill();

                report.DataSource = source;

                // The cells are read again because "report" may now be the instance rebuilt by
                // FixWrongFieldsBinding, and the earlier tableCells belong to the discarded one.
                IEnumerable<XRTableCell> tableCellsWithExpression = report.AllControls<XRTableCell>();
                if (!EnumerableTools.IsNullOrEmpty(tableCellsWithExpression))
                {
                    foreach (XRTableCell xrTableCell in tableCellsWithExpression)
                    {
                        if (xrTableCell.ExpressionBindings != null)
                        {
                            foreach (ExpressionBinding expBinding in xrTableCell.ExpressionBindings)
                            {
                                // Only Text bindings that have both a property name and an
                                // expression are rewritten. The property name is compared
                                // case-insensitively, so "text" matches as well.
                                if ((expBinding.PropertyName != null) &&
                                    (expBinding.Expression != null) &&
                                    expBinding.PropertyName.Equals(nameof(XRLabel.Text), StringComparison.InvariantCultureIgnoreCase))
                                {
                                    // The wrapper's report format is tried first. When it
                                    // succeeds, its result replaces the whole expression and the
                                    // custom column search is skipped for this binding.
                                    Result<string> applyResult = rdsWrapper.ApplyReportFormat(expBinding.Expression);
                                    if (applyResult.IsSuccess)
                                    {
                                        expBinding.Expression = applyResult.Value;
                                    }
                                    else
                                    {
                                        // Check if there is a CustomField to replace
                                        MatchCollection matches = _searchCustomFieldRegEx.Matches(expBinding.Expression);
                                        // The custom column search runs only when the format step
                                        // failed and the regex finds at least one
                                        // "[CUSTOMCOL_...]" reference.
                                        if ((matches != null) && (matches.Count > 0))
                                        {
                                            foreach (Match match in matches)
                                            {
                                                if (match.Success)
                                                {
                                                    // Strips the brackets to get the grid field name;
                                                    // for example "[CUSTOMCOL_A1]" becomes
                                                    // "CUSTOMCOL_A1".
                                                    string fieldname = match.Value.TrimStart('[').TrimEnd(']');
                                                    // The expression is rewritten only when the grid has
                                                    // a column with that field name whose Tag is a
                                                    // CustomColumnViewModel. Unknown names and other tag
                                                    // types leave it unchanged.
                                                    CustomColumnViewModel customColumn = gridCtrl.Columns.GetColumnByFieldName(fieldname)?.Tag as CustomColumnViewModel;
                                                    if (customColumn != null)
                                                    {
                                                        // Replace swaps every occurrence of the matched
                                                        // text. For example, "[CUSTOMCOL_A1] + 1" with
                                                        // ColumnId 7 becomes
                                                        // "GetCustomFieldValue([CustomValues], 7) + 1". A
                                                        // repeated reference is therefore replaced on its
                                                        // first match, and later matches of it find nothing
                                                        // left to replace.
                                                        expBinding.Expression = expBinding.Expression.Replace(match.Value, $"GetCustomFieldValue([CustomValues], {customColumn.ColumnId})");
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // The whole report is returned as the table control.
                return Result.Ok(report as XRControl);
            }
            catch (Exception ex)
            {
                return Result.Fail<XRControl>("Fail to create table: " + ex.Message);
            }
        }

        /// <summary>
        /// Convert a chart to a print chart.
        /// </summary>
        /// <param name="chart">chart control to convert.</param>
        /// <returns>XrChart element.</returns>
        public static Result<XRControl> CreateXrChart(ChartControl chart, string? chartname, bool autoScaleX, bool autoScaleY, bool isDriverMode)
        {
            // Every step below runs inside the try, so any exception is returned as a failed
            // Result with the message prefixed.
            try
            {
                if (chart == null)
                {
                    return Result.Fail<XRControl>("The chart is empty.");
                }

                // Clears the selection on the live on-screen chart, not on a copy.
                if (chart.SelectedItems != null)
                {
                    chart.SelectedItems.Clear();
                }

                // The default name "chart" is kept when no chart name is given; IsDriverModeSeries
                // is passed straight through.
                XRChartLorroRix xrchart = new XRChartLorroRix()
                {
                    Name = "chart",
                    IsDriverModeSeries = isDriverMode,
                };

                if (string.IsNullOrWhiteSpace(chartname) == false)
                {
                    xrchart.Titles.Add(new DevExpress.XtraCharts.ChartTitle()
                    {
                        Text = chartname,
                        Dock = ChartTitleDockStyle.Top,
                    });
                    // The title keeps the name as given, while the control name is cleaned. For
                    // example, "Speed / Time-1" becomes "Speed__Time1": spaces turn into
                    // underscores, then slashes and hyphens are removed.
                    xrchart.Name = chartname.Replace(" ", "_").Replace("/", string.Empty).Replace("-", string.Empty);
                }

                // Each new series is paired with the WPF Y axis its source was assigned to. The
                // links can only be made after the matching report secondary axes are created
                // further down.
                List<(DevExpress.XtraCharts.Series, DevExpress.Xpf.Charts.Axis2D)> linkedSeries = new List<(DevExpress.XtraCharts.Series, DevExpress.Xpf.Charts.Axis2D)>();

                foreach (DevExpress.Xpf.Charts.Series serie in chart.Diagram.Series)
                {
                    // A series counts as checked only when it is both shown and checked in the
                    // legend. A visible series that is unchecked in the legend is exported hidden
                    // unless its export-even-if-not-checked property returns true.
                    bool checkInLegend = serie.ShowInLegend && serie.CheckedInLegend;
                    bool visible = serie.Visible && (checkInLegend || serie.GetExportEvenIfNotCheckedInLegendProperty());

                    // The Tag carries the key from the source series' IKeyItem tag. Series that
                    // are neither LineSeries2D nor PointSeries2D get a null name and a null tag.
                    // Labels and crosshair labels are switched off for every exported series.
                    DevExpress.XtraCharts.Series seriedev = new DevExpress.XtraCharts.Series(GetSerieDisplayName(serie), GetViewType(serie))
                    {
                        Tag = GetSerieId(serie),
                        DataSourceSorted = true,
                        ArgumentScaleType = serie.ArgumentScaleType,
                        ValueScaleType = serie.ValueScaleType,
                        ShowInLegend = checkInLegend,
                        CheckableInLegend = serie.CheckableInLegend,
                        CheckedInLegend = serie.CheckedInLegend,
                        LegendTextPattern = serie.LegendTextPattern,
                        Visible = visible,
                        CrosshairLabelVisibility = DefaultBoolean.False,
                        LabelsVisibility = DefaultBoolean.False,
                        ArgumentDataMember = serie.ArgumentDataMember,
                        View = CreateSeriesView(serie),
                    };
                    // Only the single ValueDataMember of the source series is mapped.
                    seriedev.ValueDataMembers.AddRange(new string[] { serie.ValueDataMember });

                    // Only series with an assigned Y axis are recorded. A link is made later only
                    // if that axis is one of the visible secondary axes converted below.
                    DevExpress.Xpf.Charts.Axis2D? secondaryAxis = GetSecondaryAxisYFromSerie(serie);
                    if (secondaryAxis != null)
                    {
                        linkedSeries.Add((seriedev, secondaryAxis));
                    }

                    xrchart.Series.Add(seriedev);
                }

                // Set char size
                xrchart.HeightF = 500;
                // The height is fixed at 500 report units, and anchoring on both sides lets the
                // chart stretch with its container.
                xrchart.AnchorHorizontal = HorizontalAnchorStyles.Both;
                xrchart.AnchorVertical = VerticalAnchorStyles.Both;

                //Adjust the legend location at the bottom and in the center
                xrchart.Legend.AlignmentHorizontal = LegendAlignmentHorizontal.Center;
                xrchart.Legend.AlignmentVertical = LegendAlignmentVertical.Bottom;
                xrchart.Legend.Font = new Font("Tahoma", 8);
                xrchart.Legend.HorizontalIndent = 1;
                xrchart.Legend.MarkerOffset = 1;
                xrchart.Legend.MarkerSize = new Size(10, 6);
                // The legend may span the full chart width but take at most 20 percent of its
                // height.
                xrchart.Legend.MaxHorizontalPercentage = 100;
                xrchart.Legend.MaxVerticalPercentage = 20;
                xrchart.Legend.Title.Font = new Font("Tahoma", 5, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, 0);
                xrchart.Legend.Direction = LegendDirection.LeftToRight;

                //Format the labels on both axes
                XYDiagram? diagram = xrchart.Diagram as XYDiagram;
                // The report diagram is null-checked, but the source's IXYDiagram is then read
                // without a check, so the source diagram is expected to implement it.
                DevExpress.Charts.Native.IXYDiagram? sdiagram = chart.Diagram as DevExpress.Charts.Native.IXYDiagram;
                if (diagram != null)
                {
                    // The WPF XYDiagram2D is needed for axis titles, grid lines and secondary
                    // axes. Other diagram kinds skip those parts but still get labels and ranges.
                    XYDiagram2D? xydiagram = sdiagram as XYDiagram2D;

                    diagram.AxisX.CrosshairAxisLabelOptions.Visibility = DefaultBoolean.False;
                    // The type name of any custom X label formatter is stored in the label's Tag,
                    // and the TextPattern is cleared in that case. Without a formatter, the source
                    // TextPattern is copied instead.
                    string? realAxisXFormatterName = sdiagram.AxisX.Label.Formatter?.GetType()?.Name;
                    diagram.AxisX.Label.Tag = realAxisXFormatterName;
                    diagram.AxisX.Label.TextPattern = realAxisXFormatterName != null ? null : sdiagram.AxisX.Label.TextPattern;
                    // X labels are tilted by -35 degrees.
                    diagram.AxisX.Label.Angle = -35;
                    diagram.AxisX.NumericScaleOptions.ScaleMode = sdiagram.AxisX.NumericScaleOptions.ScaleMode;
                    diagram.AxisX.DateTimeScaleOptions.MeasureUnit = sdiagram.AxisX.DateTimeScaleOptions.MeasureUnit;
                    diagram.AxisX.DateTimeScaleOptions.ScaleMode = sdiagram.AxisX.DateTimeScaleOptions.ScaleMode;
                    diagram.AxisX.DateTimeScaleOptions.GridAlignment = sdiagram.AxisX.DateTimeScaleOptions.GridAlignment;

                    if (xydiagram != null)
                    {
                        // Grid line visibility is copied together with the title, and only when
                        // the source axis has title content. An untitled axis keeps the report's
                        // default grid lines.
                        if (xydiagram.ActualAxisX?.Title?.Content != null)
                        {
                            diagram.AxisX.GridLines.MinorVisible = xydiagram.ActualAxisX.GridLinesMinorVisible;
                            diagram.AxisX.GridLines.Visible = xydiagram.ActualAxisX.GridLinesVisible;
                            diagram.AxisX.Title.Text = xydiagram.ActualAxisX.Title.Content.ToString();
                            diagram.AxisX.Title.Font = new Font("Tahoma", 8);
                            diagram.AxisX.Title.Visibility = DefaultBoolean.True;
                        }
                    }

                    diagram.AxisY.CrosshairAxisLabelOptions.Visibility = DefaultBoolean.False;
                    diagram.AxisY.Label.TextPattern = sdiagram.AxisY.Label.TextPattern;
                    diagram.AxisY.DateTimeScaleOptions.GridAlignment = sdiagram.AxisY.DateTimeScaleOptions.GridAlignment;
                    // AutoGrid for date-time Y values follows autoScaleY; the X axis gets no
                    // AutoGrid setting here.
                    diagram.AxisY.DateTimeScaleOptions.AutoGrid = autoScaleY;
                    if (xydiagram != null)
                    {
                        if (xydiagram.ActualAxisY?.Title?.Content != null)
                        {
                            diagram.AxisY.GridLines.MinorVisible = xydiagram.ActualAxisY.GridLinesMinorVisible;
                            diagram.AxisY.GridLines.Visible = xydiagram.ActualAxisY.GridLinesVisible;
                            diagram.AxisY.Title.Text = xydiagram.ActualAxisY.Title.Content.ToString();
                            diagram.AxisY.Title.Font = new Font("Tahoma", 8);
                            diagram.AxisY.Title.Visibility = DefaultBoolean.True;
                        }
                    }

                    // Range
                    if (autoScaleX)
                    {
                        // With autoScaleX set, both the whole range and the visual range are left
                        // to automatic scaling.
                        diagram.AxisX.WholeRange.Auto = true;
                        diagram.AxisX.VisualRange.Auto = true;
                    }
                    else
                    {
                        // Otherwise automatic scaling is turned off, and the source's whole-range
                        // and visual-range bounds are copied as they are.
                        diagram.AxisX.WholeRange.Auto = false;
                        diagram.AxisX.WholeRange.MinValue = sdiagram.AxisX.WholeRange.MinValue;
                        diagram.AxisX.WholeRange.MaxValue = sdiagram.AxisX.WholeRange.MaxValue;
                        diagram.AxisX.VisualRange.Auto = false;
                        diagram.AxisX.VisualRange.MinValue = sdiagram.AxisX.VisualRange.MinValue;
                        diagram.AxisX.VisualRange.MaxValue = sdiagram.AxisX.VisualRange.MaxValue;
                    }

                    if (autoScaleY)
                    {
                        // The Y ranges follow the same rule as the X ranges, driven by autoScaleY.
                        diagram.AxisY.WholeRange.Auto = true;
                        diagram.AxisY.VisualRange.Auto = true;
                    }
                    else
                    {
                        diagram.AxisY.WholeRange.Auto = false;
                        diagram.AxisY.WholeRange.MinValue = sdiagram.AxisY.WholeRange.MinValue;
                        diagram.AxisY.WholeRange.MaxValue = sdiagram.AxisY.WholeRange.MaxValue;
                        diagram.AxisY.VisualRange.Auto = false;
                        diagram.AxisY.VisualRange.MinValue = sdiagram.AxisY.VisualRange.MinValue;
                        diagram.AxisY.VisualRange.MaxValue = sdiagram.AxisY.VisualRange.MaxValue;
                    }

                    // Secondary serie
                    if (xydiagram?.SecondaryAxesY != null && !EnumerableTools.IsNullOrEmpty(xydiagram.SecondaryAxesY))
                    {
                        foreach (SecondaryAxisY2D sAxisY in xydiagram.SecondaryAxesY)
                        {
                            // Only secondary axes whose nullable Visible is explicitly true are
                            // converted; a null Visible is treated as hidden.
                            if ((sAxisY is not null) && sAxisY.Visible.HasValue && sAxisY.Visible.Value)
                            {
                                SecondaryAxisY axisY = new SecondaryAxisY();
                                axisY.Name = sAxisY.Name;
                                // The pattern is copied from ActualLabel, the label the source
                                // axis actually uses.
                                if (sAxisY.ActualLabel != null)
                                {
                                    axisY.Label.TextPattern = sAxisY.ActualLabel.TextPattern;
                                }

                                if (sAxisY.Title?.Content != null)
                                {
                                    // As on the primary axes, grid line visibility and the title
                                    // are copied only when the source axis has a title.
                                    axisY.GridLines.MinorVisible = sAxisY.GridLinesMinorVisible;
                                    axisY.GridLines.Visible = sAxisY.GridLinesVisible;
                                    axisY.Title.Text = sAxisY.Title.Content.ToString();
                                    axisY.Title.Font = new Font("Tahoma", 8);
                                    axisY.Title.Visibility = DefaultBoolean.True;
                                }

                                // Range
                                if (autoScaleY)
                                {
                                    // autoScaleY also governs every secondary axis.
                                    axisY.WholeRange.Auto = true;
                                    axisY.VisualRange.Auto = true;
                                }
                                else
                                {
                                    // Auto is switched off whenever the source range exists. Each
                                    // bound is copied only when its actual value is non-null, so a
                                    // missing bound keeps the report default.
                                    if (sAxisY.ActualWholeRange != null)
                                    {
                                        axisY.WholeRange.Auto = false;
                                        if (sAxisY.ActualWholeRange.ActualMinValue != null)
                                        {
                                            axisY.WholeRange.MinValue = sAxisY.ActualWholeRange.ActualMinValue;
                                        }

                                        if (sAxisY.ActualWholeRange.ActualMaxValue != null)
                                        {
                                            axisY.WholeRange.MaxValue = sAxisY.ActualWholeRange.ActualMaxValue;
                                        }
                                    }

                                    if (sAxisY.VisualRange != null)
                                    {
                                        axisY.VisualRange.Auto = false;
                                        if (sAxisY.VisualRange.ActualMinValue != null)
                                        {
                                            axisY.VisualRange.MinValue = sAxisY.VisualRange.ActualMinValue;
                                        }

                                        if (sAxisY.VisualRange.ActualMaxValue != null)
                                        {
                                            axisY.VisualRange.MaxValue = sAxisY.VisualRange.ActualMaxValue;
                                        }
                                    }
                                }

                                // The axis is added to the diagram before series are linked to it.
                                diagram.SecondaryAxesY.Add(axisY);

                                // Link the series
                                var series = linkedSeries.Where(x => x.Item2 == sAxisY).ToArray();
                                // Source axes are matched by reference against the axes recorded
                                // per series. Series whose axis is hidden or absent from
                                // SecondaryAxesY stay on the primary Y axis.
                                if (!EnumerableTools.IsNullOrEmpty(series))
                                {
                                    foreach (var s in series)
                                    {
                                        if (s.Item1 != null)
                                        {
                                            // The axis is reassigned on the series' view, and
                                            // LinkSerieToSecondaryAxisY only does this for line
                                            // views.
                                            LinkSerieToSecondaryAxisY(s.Item1, axisY);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                return Result.Ok(xrchart as XRControl);
            }
            catch (Exception ex)
            {
                return Result.Fail<XRControl>("Fail to create chart: " + ex.Message);
            }
        }

        /// <summary>
        /// PointSeries2D maps to Point, and every other type maps to Line. This matches the views
        /// chosen in CreateSeriesView.
        /// </summary>
        private static DevExpress.XtraCharts.ViewType GetViewType(DevExpress.Xpf.Charts.Series s)
        {
            if (s is PointSeries2D)
            {
                return DevExpress.XtraCharts.ViewType.Point;
            }
            else
            {
                return DevExpress.XtraCharts.ViewType.Line;
            }
        }

        /// <summary>
        /// Series that are not XYSeries have no Y axis to read, so they return null.
        /// </summary>
        private static DevExpress.Xpf.Charts.Axis2D? GetSecondaryAxisYFromSerie(DevExpress.Xpf.Charts.Series s)
        {
            DevExpress.Xpf.Charts.XYSeries? xyseries = s as DevExpress.Xpf.Charts.XYSeries;
            if (xyseries != null)
            {
                return DevExpress.Xpf.Charts.XYDiagram2D.GetSeriesAxisY(xyseries);
            }

            return null;
        }

        /// <summary>
        /// A view that is not a LineSeriesView, such as a point view, is left on the primary Y
        /// axis.
        /// </summary>
        private static void LinkSerieToSecondaryAxisY(DevExpress.XtraCharts.Series serie, SecondaryAxisY secondaryAxisY)
        {
            if (serie == null || secondaryAxisY == null)
            {
                return;
            }

            DevExpress.XtraCharts.LineSeriesView? lineSeriesView = serie.View as DevExpress.XtraCharts.LineSeriesView;
            if (lineSeriesView != null)
            {
                lineSeriesView.AxisY = secondaryAxisY;
            }
        }

        /// <summary>
        /// Format the serie name according to display rules.
        /// </summary>
        /// <param name="s">Serie to get the display name.</param>
        /// <returns>Display name.</returns>
        private static string? GetSerieDisplayName(DevExpress.Xpf.Charts.Series s)
        {
            // Only line and point series return a name; other types and null return null.
            if (s == null)
            {
                return null;
            }

            if (s is LineSeries2D || s is PointSeries2D)
            {
                return s.DisplayName;
            }

            return null;
        }

        /// <summary>
        /// Get serie id from serie tag object.
        /// </summary>
        /// <param name="s">Serie to get the id.</param>
        /// <returns>Identification result.</returns>
        private static string? GetSerieId(DevExpress.Xpf.Charts.Series s)
        {
            if (s == null)
            {
                return null;
            }

            // Returns the Key when the series' Tag implements IKeyItem, otherwise null.
            if (s is LineSeries2D || s is PointSeries2D)
            {
                return (s.Tag as IKeyItem)?.Key;
            }

            return null;
        }

        /// <summary>
        /// Get the chart serie view type..
        /// </summary>
        /// <param name="s">Serie to check.</param>
        /// <returns>Resulting seriesview.</returns>
        private static DevExpress.XtraCharts.SeriesViewBase CreateSeriesView(DevExpress.Xpf.Charts.Series s)
        {
            // Starts as null so that series which are neither line nor point fall through to the
            // default view at the end.
            DevExpress.XtraCharts.SeriesViewBase? view = null;

            LineSeries2D? line = s as LineSeries2D;
            if (line != null)
            {
                LineSeriesView lineView = new LineSeriesView();
                // Markers are hidden by default. A DataTable source with exactly one row shows
                // 14-size markers, because a single point forms no line segment.
                lineView.MarkerVisibility = DefaultBoolean.False;
                DataTable? dataTable = s.DataSource as DataTable;
                if ((dataTable != null) && dataTable?.Rows != null && dataTable.Rows.Count == 1)
                {
                    lineView.MarkerVisibility = DefaultBoolean.True;
                    lineView.LineMarkerOptions.Size = 14;
                }
                else if (line.ActualLineStyle != null)
                {
                    if ((line.ActualLineStyle.DashStyle?.Dashes is not null) && !EnumerableTools.IsNullOrEmpty(line.ActualLineStyle.DashStyle.Dashes))
                    {
                        lineView.LineStyle.DashStyle = DevExpress.XtraCharts.DashStyle.Dash;
                    }

                    lineView.LineStyle.LineJoin = line.ActualLineStyle.LineJoin;
                }

                var xyseries = s as DevExpress.Xpf.Charts.XYSeries;
                if (xyseries != null && xyseries.Brush != null)
                {
                    // Only the red, green and blue channels are copied, so the color is always
                    // fully opaque.
                    lineView.Color = System.Drawing.Color.FromArgb(xyseries.Brush.Color.R, xyseries.Brush.Color.G, xyseries.Brush.Color.B);
                }

                view = lineView;
            }
            else
            {
                PointSeries2D? point = s as PointSeries2D;
                if (point != null)
                {
                    PointSeriesView pointView = new PointSeriesView();
                    // The source marker size is copied unchanged.
                    pointView.PointMarkerOptions.Size = point.MarkerSize;

                    var xyseries = s as DevExpress.Xpf.Charts.XYSeries;
                    if (xyseries != null && xyseries.Brush != null)
                    {
                        pointView.Color = System.Drawing.Color.FromArgb(xyseries.Brush.Color.R, xyseries.Brush.Color.G, xyseries.Brush.Color.B);
                    }

                    view = pointView;
                }
            }

            // Series that are neither line nor point get a plain line view.
            return view ?? new LineSeriesView();
        }

        /// <summary>
        /// Saves the report layout as XML, removes every "RowData.Row." substring from the whole
        /// text, and loads the result into a new report. For example, "[RowData.Row.Name]" becomes
        /// "[Name]". Any failure is returned as a failed Result, and the caller then keeps the
        /// original report.
        /// </summary>
        private static Result<XtraGridReportLorroRix> FixWrongFieldsBinding(XtraGridReportLorroRix report)
        {
            try
            {
                XmlDocument? xml = null;
                using (MemoryStream stream = new MemoryStream())
                {
                    report.SaveLayoutToXml(stream);
                    // The stream is rewound so the XmlDocument reads from its start.
                    stream.Position = 0;
                    xml = new XmlDocument();
                    xml.Load(stream);
                }

                string text = xml.OuterXml;
                text = text.Replace("RowData.Row.", string.Empty);

                // A new instance receives the edited layout, so only what the layout XML holds is
                // carried over from the original.
                report = new XtraGridReportLorroRix();
                xml.LoadXml(text);
                using (MemoryStream stream = new MemoryStream())
                {
                    xml.Save(stream);
                    // Rewound again before the report reads the saved XML.
                    stream.Position = 0;
                    report.LoadLayoutFromXml(stream);
                }

                return Result.Ok(report);
            }
            catch (Exception ex)
            {
                return Result.Fail<XtraGridReportLorroRix>("Error while fixing the fields binding pathes. " + ex.Message);
            }
        }

        private static TimeSpan24AxisLabelFormatter _timeSpan24ReportAxisLabelFormatter = new TimeSpan24AxisLabelFormatter();

        /// <summary>
        /// Shared by CreateXrTable. It matches a bracketed name that starts with CUSTOMCOL_
        /// followed by letters, digits or underscores, such as "[CUSTOMCOL_Cost_2]".
        /// </summary>
        private static Regex _searchCustomFieldRegEx = new Regex("\\[CUSTOMCOL_[_A-Za-z0-9]+\\]");
    }
}
