/*
 * Builds a WPF MeshGeometry3D by appending to four parallel collections (positions, normals,
 * texture coordinates) and adding triangle indices that point into them. AddLine turns one segment
 * into a square-section bar made of four quads (top, bottom and two sides, with no end caps),
 * drawn through CreateRectangle. AddPath chains AddLine over consecutive points. AddSurfaceBrush
 * adds a grid of vertices and two triangles per grid cell. Every vertex goes through
 * CheckExistingPosition, which always appends, so faces never share vertices. ToMesh wraps
 * whatever has been collected so far.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Atom.Mvp.Wpf.Controls.Graph3D
{
  public class DrawLinesBuilder
  {
    private Vector3DCollection _normals;
    private Point3DCollection _positions;
    private PointCollection _textureCoordinates;
    private Int32Collection _triangleIndices;

    public DrawLinesBuilder() {
      _normals = new Vector3DCollection();
      _positions = new Point3DCollection();
      _textureCoordinates = new PointCollection();
      _triangleIndices = new Int32Collection();
    }

    public void AddLine(Point3D a, Point3D b, double size) {
      // The perpendicular (-dy, dx, 0) ignores Z, so the bar's width always lies in the XY plane;
      // for a=(0,0,0), b=(1,0,0) it is (0,1,0).
      Vector3D delta = new Vector3D(-(b.Y - a.Y), b.X - a.X, 0);
      delta.Normalize();
      Vector3D side = delta;
      // Scales the unit perpendicular to half the width: with size 2 the edges sit at ±1 from the
      // segment.
      delta *= size / 2;
      // The top face is raised by size/2, and the bottom face below it is lowered by the full
      // size, so the cross-section is size by size and centred on the segment.
      Point3D top1 = new Point3D(a.X, a.Y, a.Z + size / 2);
      Point3D top2 = new Point3D(b.X, b.Y, b.Z + size / 2);
      Point3D topLeft = new Point3D(top1.X + delta.X, top1.Y + delta.Y, top1.Z);
      Point3D topRight = new Point3D(top2.X + delta.X, top2.Y + delta.Y, top2.Z);
      // Flips the offset to build the opposite top edge.
      delta *= -1;
      Point3D topLeft1 = new Point3D(top1.X + delta.X, top1.Y + delta.Y, top1.Z);
      Point3D topRight1 = new Point3D(top2.X + delta.X, top2.Y + delta.Y, top2.Z);
      // top
      CreateRectangle(topLeft1, topRight1, topLeft, topRight, new Vector3D(0, 0, 1));

      Point3D bottomLeft = new Point3D(topLeft.X, topLeft.Y, topLeft.Z - size);
      Point3D bottomRight = new Point3D(topRight.X, topRight.Y, topRight.Z - size);
      Point3D bottomLeft1 = new Point3D(topLeft1.X, topLeft1.Y, topLeft1.Z - size);
      Point3D bottomRight1 = new Point3D(topRight1.X, topRight1.Y, topRight1.Z - size);
      // bottom
      CreateRectangle(bottomLeft, bottomRight, bottomLeft1, bottomRight1, new Vector3D(0, 0, -1));
      // left
      CreateRectangle(bottomLeft, topLeft, bottomRight, topRight, side);
      // right
      CreateRectangle(topLeft1, bottomLeft1, topRight1, bottomRight1, -side);
    }

    public void AddPath(IList<Point3D> path, double size) {
      if (path == null || path.Count < 2)
        return;
      // n points give n-1 bars; a null path or one with fewer than two points adds nothing.
      Point3D previous = path[0];
      for (int i = 1; i < path.Count; i++) {
        AddLine(previous, path[i], size);
        previous = path[i];
      }
    }

    public void AddSurfaceBrush(Point3D[,] points, Point[,] texCoords) {
      // add triangle triPairIndices
      int count0 = points.GetUpperBound(0) + 1;
      int count1 = points.GetUpperBound(1) + 1;
      // Grid indices are offsets from this base, so the grid can follow earlier geometry in the
      // same mesh.
      int positionCount = _positions.Count;
      for (int i = 0; i < count0; i++) {
        for (int j = 0; j < count1; j++) {
          // The SurfacePlot is quite versatile. It can also generate a
          // surface on a cylinder. In that case we have a point collection
          // that contains an entire band. That means last element on row n must not connect to
          // the first element of row n + 1
          CheckExistingPosition(points[i, j], new Vector3D(0, 0, 1), texCoords[i, j]);
        }
      }
      int iMax = count0 - 1;
      int jMax = count1 - 1;
      for (int i = 0; i < iMax; i++) {
        for (int j = 0; j < jMax; j++) {
          // Vertices are stored row by row; with count1=3, cell (0,0) uses base+0, base+1, base+3
          // and base+4.
          int pIndex00 = positionCount + i * count1 + j;
          int pIndex01 = positionCount + i * count1 + (j + 1) % count1;
          int pIndex10 = positionCount + ((i + 1) % count0) * count1 + j;
          int pIndex11 = positionCount + ((i + 1) % count0) * count1 + (j + 1) % count1; // Could be ouside surface for cylinder
          // Each cell is split along its 00–11 diagonal into the triangles (00,11,01) and
          // (11,00,10).
          _triangleIndices.Add(pIndex00);
          _triangleIndices.Add(pIndex11);
          _triangleIndices.Add(pIndex01);

          _triangleIndices.Add(pIndex11);
          _triangleIndices.Add(pIndex00);
          _triangleIndices.Add(pIndex10);
        }
      }
    }

    public MeshGeometry3D ToMesh() {
      return new MeshGeometry3D {
                                  Positions = _positions,
                                  TriangleIndices = _triangleIndices,
                                  Normals = _normals,
                                  TextureCoordinates = _textureCoordinates
                                };
    }

    /// <summary>
    /// The corners a, b, c, d get texture coordinates (0,0), (1,0), (0,1), (1,1). The triangles are
    /// a-b-c and b-d-c, and their winding decides which side faces front, so the argument order at
    /// each call matters.
    /// </summary>
    private void CreateRectangle(Point3D a, Point3D b, Point3D c, Point3D d, Vector3D normal) {
      int p00 = CheckExistingPosition(a, normal, new Point(0, 0));
      int p10 = CheckExistingPosition(b, normal, new Point(1, 0));
      int p01 = CheckExistingPosition(c, normal, new Point(0, 1));
      int p11 = CheckExistingPosition(d, normal, new Point(1, 1));
      _triangleIndices.Add(p00);
      _triangleIndices.Add(p10);
      _triangleIndices.Add(p01);
      _triangleIndices.Add(p10);
      _triangleIndices.Add(p11);
      _triangleIndices.Add(p01);
    }

    /// <summary>
    /// Appends to all three vertex collections together so they stay the same length, and returns
    /// the new vertex's index.
    /// </summary>
    private int CheckExistingPosition(Point3D a, Vector3D normal, Point tCoord) {
      _positions.Add(a);
      _normals.Add( normal);
      _textureCoordinates.Add(tCoord);
      return _positions.Count - 1;
    }
  }
}
