using Atom.Core;

/// <summary>
/// A value type; a default instance holds null strings and zero numbers.
/// </summary>
internal partial struct LapRecord
{
    private long pn;
  
    private string po;

    private string pp;

    private string pq;

    private double pr;

    private int ps;

    private double pt;
}
