/*
 * Holds one GPS reading: coordinate, altitude, speed, heading, accuracy and timestamp.
 */
using Atom.Core;

internal struct GpsFix
{
    public CoordonneeGps Coordinate;

    public double Altitude;

    public double Speed;

    public double Heading;

    public double Accuracy;

    public double Timestamp;
}
