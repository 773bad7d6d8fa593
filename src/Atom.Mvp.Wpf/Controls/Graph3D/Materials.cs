using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Atom.Mvp.Wpf.Controls.Graph3D
{
    /// <summary>
    /// Materials and brushes of the 3D surface.
    /// </summary>
    public static class Materials
    {
        public static readonly Material Black = CreateMaterial(Brushes.Black, null, null, 1, 0);

        /// <summary>
        /// A diffuse material of the brush (at the given opacity), with a specular part when a
        /// specular brush and power are given and an emissive part when an emissive brush is.
        /// </summary>
        public static Material CreateMaterial(Brush brush, Brush specularBrush, Brush emissiveBrush, double opacity, double specularPower)
        {
            var group = new MaterialGroup();
            var diffuse = brush.Clone();
            diffuse.Opacity = opacity;
            group.Children.Add(new DiffuseMaterial(diffuse));
            if (specularBrush != null && specularPower > 0)
                group.Children.Add(new SpecularMaterial(specularBrush, specularPower));
            if (emissiveBrush != null)
                group.Children.Add(new EmissiveMaterial(emissiveBrush));
            group.Freeze();
            return group;
        }

        /// <summary>
        /// A horizontal gradient through the colours, evenly spaced from 0 to 1 (texture
        /// coordinate u).
        /// </summary>
        public static LinearGradientBrush CreateGradientBrush(IList<Color> colors)
        {
            var brush = new LinearGradientBrush { StartPoint = new Point(0, 0), EndPoint = new Point(1, 0) };
            for (int i = 0; i < colors.Count; i++)
                brush.GradientStops.Add(new GradientStop(colors[i], colors.Count == 1 ? 0 : (double)i / (colors.Count - 1)));
            return brush;
        }
    }

    /// <summary>
    /// Text placed in the 3D scene.
    /// </summary>
    public static class TextCreator
    {
        /// <summary>
        /// A flat label of the given height centred on center, its text running along
        /// textDirection with its top towards upDirection, seen from both sides when asked.
        /// </summary>
        public static GeometryModel3D CreateTextLabelModel3D(string text, Brush textColor, bool isDoubleSided, double height, Point3D center, Vector3D textDirection, Vector3D upDirection)
        {
            var textBlock = new TextBlock(new System.Windows.Documents.Run(text)) { Foreground = textColor, FontFamily = new FontFamily("Arial") };
            textBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            var size = textBlock.DesiredSize;
            double width = size.Height > 0 ? size.Width / size.Height * height : height;
            textDirection.Normalize();
            upDirection.Normalize();
            var p0 = center - (textDirection * width / 2) - (upDirection * height / 2);
            var p1 = p0 + (textDirection * width);
            var p2 = p1 + (upDirection * height);
            var p3 = p0 + (upDirection * height);
            var mesh = new MeshGeometry3D
            {
                Positions = new Point3DCollection { p0, p1, p2, p3 },
                TextureCoordinates = new PointCollection { new Point(0, 1), new Point(1, 1), new Point(1, 0), new Point(0, 0) },
                TriangleIndices = new Int32Collection { 0, 1, 2, 2, 3, 0 },
            };
            var material = new DiffuseMaterial(new VisualBrush(textBlock));
            return new GeometryModel3D(mesh, material) { BackMaterial = isDoubleSided ? material : null };
        }
    }
}
