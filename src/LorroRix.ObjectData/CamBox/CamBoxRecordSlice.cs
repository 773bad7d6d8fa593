/*
 * Describes one slice by id, with first, optional last and roll-over times, plus nullable lists of
 * CamBoxFile and CamBoxMetadata entries.
 */
namespace LorroRix.ObjectData.CamBox {
    public class CamBoxRecordSlice {
        public Guid Id { get; set; }
        public DateTime FirstDateTime { get; set; }
        public DateTime? LastDateTime { get; set; }
        public DateTime RollOverDateTime { get; set; }
        public List<CamBoxFile>? Files { get; set; }
        public List<CamBoxMetadata>? MetadataList { get; set; }
    }
}
