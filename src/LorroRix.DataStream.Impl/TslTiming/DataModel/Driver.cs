/*
 * One driver entry listed in Competitor.Drivers, holding an ID, a driver number, several name
 * forms, a nationality and a grade as text; it has no behaviour.
 */
namespace LorroRix.DataStream.Impl.TslTiming.DataModel
{
    public class Driver
    {
        public int    ID          { get; set; }
        public int    DriverNo    { get; set; }
        public string FirstName   { get; set; }
        public string MiddleName  { get; set; }
        public string LastName    { get; set; }
        public string ShortName   { get; set; }
        public string DisplayName { get; set; }
        public string Nationality { get; set; }
        public string Grade       { get; set; }

        public Driver()
        {
        }
    }
}
