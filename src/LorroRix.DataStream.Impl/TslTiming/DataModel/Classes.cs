/*
 * Plain property bag for one class entry: an integer ID plus text fields for name, sub-class,
 * description, short code and two colours, with no logic.
 */
namespace LorroRix.DataStream.Impl.TslTiming.DataModel
{
    public class Classes
    {
        public string  ForeColour { get; set; }
        public int     ID         { get; set; }
        public string  Name       { get; set; }
        public string  SubClass   { get; set; }
        public string  Description{ get; set; }
        public string  Shortcode  { get; set; }
        public string  Colour     { get; set; }

        public Classes()
        {
        }
    }
}
