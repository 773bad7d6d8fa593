/*
 * One competitor record whose value-type fields are nullable, so a missing field stays apart from
 * zero. It nests Driver and Transponder arrays. It carries ClassID next to the PrimaryClass and
 * SubClass strings, which are the same names Class uses.
 */
namespace LorroRix.DataStream.Impl.TslTimingOfficial.DataModel
{
    public class Competitor
    {
        //All optionals
        public long? ID { get; set; }
        public bool? Deleted { get; set; }
        public long? SessionID { get; set; }
        /// <summary>
        /// StartNumber is a string, so ordinal text ordering puts "10" before "9".
        /// </summary>
        public string StartNumber { get; set; }
        public bool? IsTeam { get; set; }
        public string TeamName { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public string DisplayName { get; set; }
        public string ShortName { get; set; }
        public string Nationality { get; set; }
        public string Hometown { get; set; }
        public string Vehicle { get; set; }
        public string Sponsor { get; set; }
        public string Manufacturer { get; set; }
        public int? GridPos { get; set; }
        public long? ClassID { get; set; }
        public string PrimaryClass { get; set; }
        public string SubClass { get; set; }
        public long? MinPitStopTime { get; set; }
        public string Grade { get; set; }
        public string FIAColour { get; set; }
        public bool? IsUtilityVehicle { get; set; }
        public long? CurrentDriver { get; set; }
        /// <summary>
        /// Drivers and Transponders stay null when not supplied, so callers must check them before
        /// iterating.
        /// </summary>
        public Driver[] Drivers { get; set; }
        public Transponder[] Transponders { get; set; }
    }
}
