/*
 * Shows a Surface3D inside a Viewport3D and lets the user orbit, pan and zoom a perspective camera
 * around a pivot point with the mouse, the wheel and the arrow keys. The pivot _center and the
 * camera are shared by every handler: Rotate turns the camera's position and look direction about
 * the pivot, Translate moves the pivot and re-aims the camera without moving it, and the wheel
 * slides the camera along its look direction. The X, Y and Z arrays feed CreateData, which zips
 * them into the Data grid of points. The Reset button restores the starting camera pose around the
 * current pivot.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;

using Point = System.Windows.Point;

namespace Atom.Mvp.Wpf.Controls.Graph3D
{
    public class Graph3DWpf : UserControl
    {
        private readonly Surface3D _surface;
        private readonly Viewport3D _viewPort;
        private double[] _xData;
        private double[] _yData;
        private double[,] _zData;
        private PerspectiveCamera _camera;
        /// <summary>
        /// Set by a left-button press and cleared on release; while true, MouseMove turns pointer
        /// motion into rotations.
        /// </summary>
        private bool mDown;
        /// <summary>
        /// Last pointer position, relative to the viewport's centre with Y pointing up, so
        /// MouseMove can take deltas from it.
        /// </summary>
        private System.Windows.Point mLastPos;
        /// <summary>
        /// Pivot and look target, starting at the middle of the 0 to 1 cube that Surface3D scales
        /// its points into.
        /// </summary>
        private Point3D _center = new(0.5, 0.5, 0.5);

        public Graph3DWpf()
        {
            var grid = new Grid();
            _viewPort = new Viewport3D();

            _camera = new PerspectiveCamera();

            _viewPort.Camera = _camera;
            _surface = new Surface3D();
            // Data is still null here, so the surface gets an empty map and UpdateModel produces
            // an empty model group.
            _surface.Points = Data;
            _surface.UpdateModel();
            _viewPort.Children.Add(_surface);

            // Starting pose: below the plot diagonally at height 0, aimed at the pivot, then
            // tilted by -0.8 rad about the horizontal axis. BttRaz_Click repeats these three
            // steps.
            _camera.Position = new Point3D(-3.5, -3.5, 0);
            LookAt(_camera, _center);
            Rotate(new Vector3D(1, 0, 0), -0.8);
            grid.Children.Add(_viewPort);

            // Takes the system Control colour from System.Drawing and copies its RGB into a WPF
            // brush, so the control blends with standard forms.
            var c = System.Drawing.Color.FromKnownColor(KnownColor.Control);
            Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(c.R, c.G, c.B));
            MouseMove += Graph3DWpf_MouseMove;
            MouseDown += Graph3DWpf_MouseDown;
            MouseWheel += Graph3DWpf_MouseWheel;
            MouseUp += Graph3DWpf_MouseUp;
            KeyDown += Graph3DWpf_KeyDown;
            // Needed for KeyDown to arrive; MouseDown calls Focus so that clicking the plot gives
            // it the keys.
            Focusable = true;
            Cursor = Cursors.Hand;

            // Overlaid in the bottom-right corner of the same grid cell as the viewport.
            var bttRaz = new Button();
            bttRaz.Content = "Reset";
            bttRaz.HorizontalAlignment = HorizontalAlignment.Right;
            bttRaz.VerticalAlignment = VerticalAlignment.Bottom;
            bttRaz.Click += BttRaz_Click;
            grid.Children.Add(bttRaz);
            Content = grid;
        }

        public Surface3D Surface
        {
            get { return _surface; }
        }

        /// <summary>
        /// Gets or sets the x-values
        /// </summary>
        public double[] X
        {
            get { return _xData; }
            set { _xData = value; }
        }

        /// <summary>
        /// Gets or sets the y-values
        /// </summary>
        public double[] Y
        {
            get { return _yData; }
            set { _yData = value; }
        }

        /// <summary>
        /// Gets or sets the z-values
        /// </summary>
        public double[,] Z
        {
            get { return _zData; }
            set { _zData = value; }
        }

        public double MinValue
        {
            get { return _surface.MinValue; }
            set { _surface.MinValue = value; }
        }

        public double MaxValue
        {
            get { return _surface.MaxValue; }
            set { _surface.MaxValue = value; }
        }

        /// <summary>
        /// Grid of plot points, indexed [x index, y index]; CreateData rebuilds it from X, Y and Z.
        /// </summary>
        public Point3D[,] Data { get; set; }

        /// <summary>
        /// Uses only the overlap of the arrays: with X of length 3, Y of length 4 and Z of 5 by 4,
        /// Data is 3 by 4 and Z's last row is ignored. Point (x, y) takes X[x], Y[y] and Z[x, y].
        /// </summary>
        public void CreateData()
        {
            int dataWidth = Math.Min(_xData.Length, _zData.GetLength(0));
            int dataHeight = Math.Min(_yData.Length, _zData.GetLength(1));

            Data = new Point3D[dataWidth, dataHeight];

            for (int x = 0; x < dataWidth; x++)
            {
                for (int y = 0; y < dataHeight; y++)
                {
                    Data[x, y] = new Point3D(_xData[x], _yData[y], _zData[x, y]);
                }
            }
        }

        public void Refresh()
        {
            // CreateData runs only when X and Y are non-empty and Z has at least one row and at
            // least two columns; otherwise Data keeps its earlier value.
            if (_xData != null && _xData.Length > 0 && _yData != null && _yData.Length > 0 && _zData != null && _zData.GetUpperBound(0) >= 0 && _zData.GetUpperBound(1) > 0)
            {
                CreateData();
            }
        }

        private void BttRaz_Click(object sender, RoutedEventArgs e)
        {
            // _center is not restored, so after panning the reset pose is aimed at the moved
            // pivot.
            _camera.Position = new Point3D(-3.5, -3.5, 0);
            LookAt(_camera, _center);
            Rotate(new Vector3D(1, 0, 0), -0.8);
        }

        /// <summary>
        /// Turns the camera about _center by value radians. Any direction whose Z is not 1 tilts up
        /// or down about a horizontal axis; Z equal to 1 spins about the vertical axis. UpDirection
        /// is left unchanged.
        /// </summary>
        private void Rotate(Vector3D direction, double value)
        {
            Matrix3D matrix = new Matrix3D();
            Quaternion quaternion;
            Vector3D axix = new Vector3D();
            if (direction.Length == 0)
            {
                return;
            }

            if (direction.Z != 1) //Rotate X et Y
            {
                // Horizontal vector perpendicular to the camera's horizontal offset from the
                // pivot. For the starting pose, camera (-3.5, -3.5) and pivot (0.5, 0.5) give (4,
                // -4, 0).
                axix.X = _center.Y - _camera.Position.Y;
                axix.Y = _camera.Position.X - _center.X;

                // Keeps the axis pointing to the view's right, so the sign of value picks the same turn no matter
                // which side of the centre the camera is on.
                if (Vector3D.DotProduct(axix, Vector3D.CrossProduct(_camera.LookDirection, _camera.UpDirection)) < 0)
                {
                    axix.X = axix.X * (-1);
                    axix.Y = axix.Y * (-1);
                }

                // The axis has zero length when the camera sits straight above or below the pivot,
                // so no tilt is possible there.
                if (axix.Length == 0)
                {
                    return;
                }

                // Quaternion takes its angle in degrees, so the radian value is converted: -0.8
                // rad becomes about -45.8 degrees.
                quaternion = new Quaternion(axix, (value * 180 / Math.PI));
                matrix.RotateAt(quaternion, _center);
            }
            else //Rotate Z
            {
                quaternion = new Quaternion(direction, (value * 180 / Math.PI));
                matrix.RotateAt(quaternion, _center);
            }

            // Position and look direction get the same matrix, so the camera keeps looking at the
            // pivot after the turn.
            _camera.Position = matrix.Transform(_camera.Position);
            _camera.LookDirection = matrix.Transform(_camera.LookDirection);
        }

        /// <summary>
        /// Pans by moving the pivot value units in the horizontal plane; the camera position stays
        /// put and only its look direction is recomputed toward the new pivot.
        /// </summary>
        private void Translate(Vector3D direction, double value)
        {
            Vector3D axix = new Vector3D();
            if (direction.X == 1) //Translate X
            {
                // Sideways pan along the unit horizontal perpendicular, the same axis Rotate tilts
                // about.
                axix.X = _center.Y - _camera.Position.Y;
                axix.Y = _camera.Position.X - _center.X;
                axix.Normalize();
                axix = Vector3D.Multiply(value, axix);
                _center = Point3D.Add(_center, axix);
                _camera.LookDirection = Point3D.Subtract(_center, _camera.Position);
            }
            else
            if (direction.Y == 1) //Translate Y
            {
                // Pan along the horizontal line from pivot to camera: a negative value pushes the
                // pivot away from the camera, a positive one pulls it closer.
                axix.Y = _camera.Position.Y - _center.Y;
                axix.X = _camera.Position.X - _center.X;
                axix.Normalize();
                axix = Vector3D.Multiply(value, axix);
                _center = Point3D.Add(_center, axix);
                _camera.LookDirection = Point3D.Subtract(_center, _camera.Position);
            }
        }

        /// <summary>
        /// Up and Down tilt; Left and Right spin about the vertical axis, each by 0.1 rad. With
        /// left Shift held they pan the pivot by 0.1 units instead. Handled keys are marked so
        /// focus does not move.
        /// </summary>
        private void Graph3DWpf_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up)
            {
                if (Keyboard.IsKeyDown(Key.LeftShift))
                {
                    Translate(new Vector3D(0, 1, 0), -0.1);
                }
                else
                {
                    Rotate(new Vector3D(1, 0, 0), -0.1);
                }

                e.Handled = true;
            }
            else
            if (e.Key == Key.Down)
            {
                if (Keyboard.IsKeyDown(Key.LeftShift))
                {
                    Translate(new Vector3D(0, 1, 0), 0.1);
                }
                else
                {
                    Rotate(new Vector3D(1, 0, 0), 0.1);
                }

                e.Handled = true;
            }
            else
            if (e.Key == Key.Right)
            {
                if (Keyboard.IsKeyDown(Key.LeftShift))
                {
                    Translate(new Vector3D(1, 0, 0), -0.1);
                }
                else
                {
                    Rotate(new Vector3D(0, 0, 1), 0.1);
                }

                e.Handled = true;
            }
            else
            if (e.Key == Key.Left)
            {
                if (Keyboard.IsKeyDown(Key.LeftShift))
                {
                    Translate(new Vector3D(1, 0, 0), 0.1);
                }
                else
                {
                    Rotate(new Vector3D(0, 0, 1), -0.1);
                }

                e.Handled = true;
            }
        }

        /// <summary>
        /// Fixes Z as up and points the camera from its current position at the target; its length
        /// is the distance, which Rotate and the wheel do not rely on.
        /// </summary>
        private void LookAt(PerspectiveCamera camera, Point3D target)
        {
            camera.UpDirection = new Vector3D(0, 0, 1);
            camera.LookDirection = Point3D.Subtract(target, camera.Position);
        }

        private void Graph3DWpf_MouseUp(object sender, MouseButtonEventArgs e)
        {
            mDown = false;
        }

        /// <summary>
        /// Handles the mouse wheel event (zooming).
        /// </summary>
        private void Graph3DWpf_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            Vector3D direction = _camera.LookDirection;
            direction.Normalize();
            // One standard wheel notch with Delta 120 moves the camera 120 / 450, about 0.27
            // units, forward; negative deltas move it back.
            direction = Vector3D.Multiply(e.Delta / 450.0, direction);
            _camera.Position = Point3D.Add(_camera.Position, direction);
        }

        /// <summary>
        /// Handles the mouse down event.
        /// </summary>
        private void Graph3DWpf_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Focus is taken for any button so the arrow keys work afterwards; only the left
            // button starts a drag.
            Focus();
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            mDown = true;
            Point p = Mouse.GetPosition(_viewPort);
            // Converts to viewport-centred coordinates with Y up: in a 400 by 300 viewport, a
            // click at (250, 100) becomes (50, 50).
            mLastPos = new Point(p.X - _viewPort.ActualWidth / 2, _viewPort.ActualHeight / 2 - p.Y);
        }

        /// <summary>
        /// Handles the mouse move event.
        /// </summary>
        private void Graph3DWpf_MouseMove(object sender, MouseEventArgs e)
        {
            if (mDown)
            {
                Point np = Mouse.GetPosition(_viewPort);
                Point p = new Point(np.X - _viewPort.ActualWidth / 2, _viewPort.ActualHeight / 2 - np.Y);
                double deltaX = p.X - mLastPos.X;
                double deltaY = p.Y - mLastPos.Y;
                double alpha = 0;
                if (deltaX != 0 && deltaY != 0)
                {
                    alpha = Math.Asin(Math.Abs(deltaY) / Math.Sqrt(Math.Pow(deltaX, 2) + Math.Pow(deltaY, 2)));
                    if (deltaX < 0 && deltaY > 0)
                    {
                        alpha = alpha + Math.PI / 2;
                    }
                    else
                    if (deltaX < 0 && deltaY < 0)
                    {
                        alpha = alpha + Math.PI;
                    }
                    else
                    if (deltaX > 0 && deltaY < 0)
                    {
                        alpha = alpha + 3 * Math.PI / 2;
                    }
                }
                else
                if (deltaX == 0 && deltaY != 0)
                {
                    alpha = Math.Sign(deltaY) > 0 ? Math.PI / 2 : 3 * Math.PI / 2;
                }
                else
                if (deltaX != 0 && deltaY == 0)
                {
                    alpha = Math.Sign(deltaX) > 0 ? 0 : Math.PI;
                }

                // Vertical drag tilts by 0.01 rad per pixel, keeping the sign of deltaY: 30 pixels
                // up gives 0.3 rad.
                double value = (0.01) * Math.Sqrt(Math.Pow(0, 2) + Math.Pow(deltaY, 2));
                if (Math.Sign(deltaY) < 0)
                {
                    value = value * (-1);
                }

                Rotate(new Vector3D(1, 0, 0), value);

                // Horizontal drag spins about Z by 0.01 rad per pixel with the opposite sign: 20
                // pixels right gives -0.2 rad.
                value = (0.01) * Math.Sqrt(Math.Pow(deltaX, 2) + Math.Pow(0, 2));
                if (Math.Sign(deltaX) > 0)
                {
                    value = value * (-1);
                }

                Rotate(new Vector3D(0, 0, 1), value);

                // Stored after both rotations so the next move measures only the new motion.
                mLastPos = p;
            }
        }
    }
}
