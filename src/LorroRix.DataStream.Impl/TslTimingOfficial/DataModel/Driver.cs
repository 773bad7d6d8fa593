/*
 * One driver's details; every numeric field is nullable and stays null when not supplied.
 */
namespace LorroRix.DataStream.Impl.TslTimingOfficial.DataModel
{
    public class Driver
    {
        //All optionals
        public long? ID { get; set; }
        public int? DriverNo { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public string ShortName { get; set; }
        public string DisplayName { get; set; }
        public string Nationality { get; set; }
        public string Hometown { get; set; }
        public string Grade { get; set; }
        public string FIAColour { get; set; }
        public long? FastLapTime { get; set; }
        /// <summary>
        /// LapCount is a string, unlike the numeric lap fields in Lap and Result, so it must be
        /// parsed before any arithmetic.
        /// </summary>
        public string LapCount { get; set; }
        public long? GroupFastLapTime { get; set; }
    }
}
