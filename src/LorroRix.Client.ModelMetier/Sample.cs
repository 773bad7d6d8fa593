/*
 * Groups a sample's private fields: timeIn, inOutTime and a long named pj.
 */
using Atom.Core;

internal partial struct Sample
{
    private double timeIn;

    private long pj;

    private double inOutTime;
}
