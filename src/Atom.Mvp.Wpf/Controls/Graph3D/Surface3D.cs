/*
 * Builds a 3D surface plot from a grid of points: a colour-graded mesh, black grid lines along
 * both grid directions, and value labels along the X and Y edges. Assigning Points wraps the grid
 * in a Map, which finds each axis's minimum and maximum and rescales every point into 0 to 1, so
 * all geometry lives in the unit cube. UpdateModel must be called after changing Points or
 * settings; it rebuilds Content from the current map. The surface colour comes from a gradient
 * brush whose texture coordinate is each point's scaled Z, and CreateBrush can narrow that
 * gradient to the data's part of MinValue to MaxValue.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Atom.Core.Drawing;

using Colors = System.Windows.Media.Colors;
using Point = System.Windows.Point;

namespace Atom.Mvp.Wpf.Controls.Graph3D
{
    public class Surface3D : ModelVisual3D
    {
        /// <summary>
        /// Holds the raw grid and a copy rescaled per axis into 0 to 1, plus the extremes used for
        /// the rescaling.
        /// </summary>
        internal class Map
        {
            private readonly Point3D[,] _rawPoints;
            private readonly Point3D[,] _scaledPoints;

            public Map(Point3D[,] rawPoints)
            {
                _rawPoints = rawPoints;

                // Must run first: the scaling below divides by the deltas it sets.
                ComputeExtremums();
                _scaledPoints = new Point3D[SizeX, SizeY];

                for (int i = 0; i < SizeX; i++)
                {
                    for (int j = 0; j < SizeY; j++)
                    {
                        double x = 0, y = 0, z = 0;
                        // A flat axis has zero delta and maps to 0; for example X values 2, 4 and
                        // 6 scale to 0, 0.5 and 1, while a constant Z scales to 0 everywhere.
                        if (DeltaX != 0)
                        {
                            x = (RawPoints[i, j].X - MinX) / DeltaX;
                        }

                        if (DeltaY != 0)
                        {
                            y = (RawPoints[i, j].Y - MinY) / DeltaY;
                        }

                        if (DeltaZ != 0)
                        {
                            z = (RawPoints[i, j].Z - MinZ) / DeltaZ;
                        }

                        _scaledPoints[i, j] = new Point3D
                        {
                            X = x,
                            Y = y,
                            Z = z
                        };
                    }
                }
            }

            public double MinX { get; set; }

            public double MinY { get; set; }

            public double MinZ { get; set; }

            public double MaxX { get; set; }

            public double MaxY { get; set; }

            public double MaxZ { get; set; }

            public double DeltaX { get; set; }

            public double DeltaY { get; set; }

            public double DeltaZ { get; set; }

            public Point3D[,] RawPoints
            {
                get { return _rawPoints; }
            }

            public Point3D[,] ScaledPoints
            {
                get { return _scaledPoints; }
            }

            /// <summary>
            /// A null grid counts as zero by zero, so the loops do nothing and the scaled array is
            /// empty.
            /// </summary>
            public int SizeX
            {
                get
                {
                    if (RawPoints != null)
                    {
                        return RawPoints.GetLength(0);
                    }

                    return 0;
                }
            }

            public int SizeY
            {
                get
                {
                    if (RawPoints != null)
                    {
                        return RawPoints.GetLength(1);
                    }

                    return 0;
                }
            }

            private void ComputeExtremums()
            {
                // Starting values that any real point replaces; with no points they remain, and
                // each delta becomes Double.MinValue minus Double.MaxValue, negative infinity.
                MinX = Double.MaxValue;
                MaxX = Double.MinValue;
                MinY = Double.MaxValue;
                MaxY = Double.MinValue;
                MinZ = Double.MaxValue;
                MaxZ = Double.MinValue;
                for (int i = 0; i < SizeX; i++)
                {
                    for (int j = 0; j < SizeY; j++)
                    {
                        double x = RawPoints[i, j].X;
                        double y = RawPoints[i, j].Y;
                        double z = RawPoints[i, j].Z;

                        MaxX = Math.Max(MaxX, x);
                        MaxY = Math.Max(MaxY, y);
                        MaxZ = Math.Max(MaxZ, z);
                        MinX = Math.Min(MinX, x);
                        MinY = Math.Min(MinY, y);
                        MinZ = Math.Min(MinZ, z);
                    }
                }

                DeltaZ = MaxZ - MinZ;
                DeltaX = MaxX - MinX;
                DeltaY = MaxY - MinY;
            }
        }

        private Map _map;
        private Brush _surfaceBrush;
        private Transform3DGroup _transformGroup;

        /// <summary>
        /// Sizes are in the unit-cube coordinates of the scaled map, so 0.03 is 3 percent of the
        /// plot width.
        /// </summary>
        public Surface3D()
        {
            FontSize = 0.03;
            LineThickness = 0.005;

            // lights
            var light = new ModelVisual3D();
            // Only ambient white light is added, so the surface is coloured evenly with no
            // shading.
            light.Content = new AmbientLight(Colors.White);
            Children.Add(light);

            _transformGroup = new Transform3DGroup();
            ColorBlend = new ColorBlend();
        }

        /// <summary>
        /// The getter returns the raw grid held by the map. Each set replaces the map and
        /// recomputes extremes and scaling; null is accepted and gives an empty map.
        /// </summary>
        public Point3D[,] Points
        {
            get
            {
                return _map?.RawPoints;
            }

            set
            {
                _map = new Map(value);
            }
        }

        public double MinZ
        {
            get
            {
                return _map.MinZ;
            }
        }

        public double MaxZ
        {
            get
            {
                return _map.MaxZ;
            }
        }

        public Brush SurfaceBrush
        {
            get { return _surfaceBrush; }
            set { _surfaceBrush = value; }
        }

        public double FontSize { get; set; }

        public double LineThickness { get; set; }

        public double MinValue { get; set; }

        public double MaxValue { get; set; }

        /// <summary>
        /// The same group instance is assigned as Transform on every rebuild, so transforms added
        /// to it keep applying.
        /// </summary>
        public Transform3DGroup GetTransform
        {
            get { return _transformGroup; }
        }

        public bool ScaleToLimits { get; set; }

        public ColorBlend ColorBlend { get; set; }

        public void UpdateModel()
        {
            Content = CreateModel();
        }

        /// <summary>
        /// Returns an empty group when there are no points. Otherwise it adds the surface first,
        /// then X and Y grid lines, then X and Y labels.
        /// </summary>
        private Model3D CreateModel()
        {
            var plotModel = new Model3DGroup();
            if (Points == null)
            {
                return plotModel;
            }

            // Create the surface
            AddSurface(ref plotModel);

            // Add the grid lines
            AddXLines(ref plotModel);
            AddYLines(ref plotModel);

            // Add x and y labels
            AddXLabel(ref plotModel);
            AddYLabel(ref plotModel);

            Transform = _transformGroup;

            return plotModel;
        }

        private void AddSurface(ref Model3DGroup plotModel)
        {
            var map = _map;
            // One texture coordinate per grid point, same shape as the scaled grid.
            var surfaceBrushTexture = new Point[map.SizeX, map.SizeY];
            for (int i = 0; i < map.SizeX; i++)
            {
                for (int j = 0; j < map.SizeY; j++)
                {
                    // Texture coordinate for the gradient brush, over the data's own Z range: with
                    // ScaleToLimits, CreateBrush already cuts the brush to the data's part of the
                    // limits. For example, Z = 5 with data 0 to 10 gives 0.5.
                    double val = map.ScaledPoints[i, j].Z;
                    surfaceBrushTexture[i, j] = new Point(val, val);
                }
            }

            DrawLinesBuilder builder = new();
            builder.AddSurfaceBrush(map.ScaledPoints, surfaceBrushTexture);
            System.Windows.Media.LinearGradientBrush brush = CreateBrush();
            GeometryModel3D gm3d = new(builder.ToMesh(), Materials.CreateMaterial(brush, null, null, 1, 0));
            // The same material on the back faces keeps the surface visible when viewed from
            // below.
            gm3d.BackMaterial = gm3d.Material;

            plotModel.Children.Add(gm3d);
        }

        private void AddXLabel(ref Model3DGroup plotModel)
        {
            var m = _map;
            // One label per grid index along X, with text taken from the first row's raw X rounded
            // to 3 decimals.
            for (int j = 0; j < m.SizeX; j++)
            {
                // Placed at the scaled X, 3 font sizes in front of the Y = 0 edge (-0.09 with the
                // default 0.03), in the Z = 0 plane.
                GeometryModel3D gm = TextCreator.CreateTextLabelModel3D(
                         Math.Round(Points[j, 0].X, 3).ToString(),
                         Brushes.Black,
                         true,
                         FontSize,
                         new Point3D(m.ScaledPoints[j, 0].X, -3 * FontSize, 0),
                         new Vector3D(0, -1, 0),
                         new Vector3D(1, 0, 0));
                plotModel.Children.Add(gm);
            }
        }

        private void AddYLabel(ref Model3DGroup plotModel)
        {
            var m = _map;

            for (int j = 0; j < m.SizeY; j++)
            {
                // One label per grid index along Y, with text from the first column's raw Y,
                // placed 3 font sizes outside the X = 0 edge.
                GeometryModel3D gm = TextCreator.CreateTextLabelModel3D(
                         Math.Round(Points[0, j].Y, 3).ToString(),
                         Brushes.Black,
                         true,
                         FontSize,
                         new Point3D(-3 * FontSize, m.ScaledPoints[0, j].Y, 0),
                         new Vector3D(1, 0, 0),
                         new Vector3D(0, 1, 0));
                plotModel.Children.Add(gm);
            }
        }

        private void AddZLabel(ref Model3DGroup plotModel)
        {
            var m = _map;

            // Puts one label per grid point at that point's scaled height, all near the corner at
            // (-2, -2) font sizes, with text the raw Z rounded to 3 decimals.
            for (int j = 0; j < m.SizeX; j++)
            {
                for (int k = 0; k < m.SizeY; k++)
                {
                    GeometryModel3D gm = TextCreator.CreateTextLabelModel3D(
                             Math.Round(Points[j, k].Z, 3).ToString(),
                             Brushes.Black,
                             true,
                             FontSize,
                    new Point3D(-2 * FontSize, -2 * FontSize, m.ScaledPoints[j, k].Z),
                    new Vector3D(-1, -1, 0),
                    new Vector3D(0, 0, 1));
                    plotModel.Children.Add(gm);
                }
            }
        }

        private void AddXLines(ref Model3DGroup plotModel)
        {
            var m = _map;

            DrawLinesBuilder gridlines = new();
            // One polyline per X index, running through every Y index, so the lines follow the
            // surface's shape; AddYLines draws the crossing set.
            for (int i = 0; i < m.SizeX; i++)
            {
                List<Point3D> path = new(m.SizeY);
                for (int j = 0; j < m.SizeY; j++)
                {
                    path.Add(m.ScaledPoints[i, j]);
                }

                gridlines.AddPath(path, 0.003);
            }

            plotModel.Children.Add(new GeometryModel3D(gridlines.ToMesh(), Materials.Black));
        }

        private void AddYLines(ref Model3DGroup plotModel)
        {
            var m = _map;

            DrawLinesBuilder gridlines = new();
            for (int j = 0; j < m.SizeY; j++)
            {
                List<Point3D> path = new(m.SizeX);
                for (int i = 0; i < m.SizeX; i++)
                {
                    path.Add(m.ScaledPoints[i, j]);
                }

                gridlines.AddPath(path, 0.003);
            }

            plotModel.Children.Add(new GeometryModel3D(gridlines.ToMesh(), Materials.Black));
        }

        private System.Windows.Media.LinearGradientBrush CreateBrush()
        {
            float minZ;
            int steps;
            // With ScaleToLimits the gradient covers only the data's slice of MinValue to
            // MaxValue; without it the gradient spans the whole 0 to 1 texture range.
            if (ScaleToLimits)
            {
                float range = Convert.ToSingle(MaxValue - MinValue);
                if (range == 0)
                {
                    // Equal limits would divide by zero, so the range falls back to 1.
                    range = 1;
                }

                // Where the data minimum sits within the limits: limits 0 to 100 and data 20 to 70
                // give minZ 0.2.
                minZ = Convert.ToSingle((_map.MinZ - MinValue) / range);
                try
                {
                    // One stop per 1 percent of the limits that the data spans: the same example
                    // gives 0.5 / 0.01 = 50 stops. An overflow or NaN from Convert.ToInt32 is
                    // caught and leaves 0.
                    steps = Convert.ToInt32((_map.DeltaZ / range) / Convert.ToSingle(0.01));
                }
                catch
                {
                    steps = 0;
                }
            }
            else
            {
                minZ = 0;
                // Full range: 1 / 0.01 gives 100 stops.
                steps = Convert.ToInt32(1 / Convert.ToSingle(0.01));
            }

            // At least one stop is kept so the brush is never empty.
            if (steps == 0)
            {
                steps = 1;
            }

            List<System.Windows.Media.Color> gradientStops = new(steps);
            for (int i = 0; i < steps; i++)
            {
                // Tone falls linearly from 0.75 at position 0 to 0 at position 1; in the scaled
                // example, stop 0 at position 0.2 gives 1 - (0.15 + 0.25) = 0.6.
                float tone = 1.0f - ((minZ + (i * Convert.ToSingle(0.01))) * 0.75f + 0.25f);
                System.Drawing.Color c = GdiHelper.AHSL2ARGB(255, tone, 1.0f, 0.50f);
                var mediaC = System.Windows.Media.Color.FromArgb(c.A, c.R, c.G, c.B);
                gradientStops.Add(mediaC);
            }

            // A separate GDI+ blend always covering the full 0 to 1 range in 100 steps,
            // independent of ScaleToLimits, stored in ColorBlend.
            int stepsFallBack = Convert.ToInt32(1 / Convert.ToSingle(0.01));
            List<System.Drawing.Color> blendColors = new(stepsFallBack + 1);
            List<float> positions = new(stepsFallBack + 1);
            for (int i = 0; i < stepsFallBack; i++)
            {
                float tone = 1.0f - ((i * Convert.ToSingle(0.01)) * 0.75f + 0.25f);
                System.Drawing.Color c = GdiHelper.AHSL2ARGB(255, tone, 1.0f, 0.50f);
                positions.Add(Convert.ToSingle(i) * Convert.ToSingle(0.01));
                blendColors.Add(c);
            }

            // Closes the blend at position 1 by repeating the last colour, so the positions run
            // from 0 to 1 with one more entry than steps.
            positions.Add(1);
            blendColors.Add(blendColors[stepsFallBack - 1]);

            ColorBlend.Positions = positions.ToArray();
            ColorBlend.Colors = blendColors.ToArray();

            return Materials.CreateGradientBrush(gradientStops);
        }
    }
}
