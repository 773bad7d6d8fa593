/*
 * Top-level holder: a version, the stream model, the last file number and a nullable list of
 * record slices.
 */
namespace LorroRix.ObjectData.CamBox {
    public class CamBoxMetadataJson {
        public int Version { get; set; }
        public CamBoxStream? StreamModel { get; set; }
        public int LastFileNumber { get; set; }
        public List<CamBoxRecordSlice>? RecordSliceList { get; set; }
    }
}
