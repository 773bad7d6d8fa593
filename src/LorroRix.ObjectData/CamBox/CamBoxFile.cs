/*
 * Data holder pairing a file name with a first and a nullable last Pcr value.
 */
namespace LorroRix.ObjectData.CamBox {
    public class CamBoxFile {
        public string? FileName { get; set; }
        public long FirstPcr { get; set; }
        public long? LastPcr { get; set; }
    }
}
