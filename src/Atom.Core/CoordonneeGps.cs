namespace Atom.Core
{
    /// <summary>
    /// GPS coordinate in decimal degrees, height in metres.
    /// </summary>
    public struct CoordonneeGps
    {
        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public double Hauteur { get; set; }
    }
}
