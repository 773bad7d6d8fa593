/*
 * Entry record for one car or team in a session, tying a start number to naming fields, vehicle,
 * sponsor and class, and owning arrays of Driver and Transponder records. It only carries data;
 * nothing here validates or links the fields.
 */
namespace LorroRix.DataStream.Impl.TslTiming.DataModel
{
    public class Competitor
    {
        public int          ID                { get; set; }
        public bool         Deleted           { get; set; }
        public int          SessionID         { get; set; }
        public string       StartNumber       { get; set; }
        public bool         IsTeam            { get; set; }
        public string       TeamName          { get; set; }
        public string       FirstName         { get; set; }
        public string       MiddleName        { get; set; }
        public string       LastName          { get; set; }
        public string       DisplayName       { get; set; }
        public string       ShortName         { get; set; }
        public string       Nationality       { get; set; }
        public string       Vehicle           { get; set; }
        public string       Sponsor           { get; set; }
        public string       PrimaryClass      { get; set; }
        public string       SubClass          { get; set; }
        public bool         IsUtilityVehicle  { get; set; }
        public int          CurrentDriver     { get; set; }
        /// <summary>
        /// Both arrays stay null until assigned, because the constructor creates neither, so loops
        /// over them need a null check first.
        /// </summary>
        public Driver    [] Drivers           { get; set; }
        public Transponder[] Transponders      { get; set; }

        public Competitor()
        {

        }
    }
}
