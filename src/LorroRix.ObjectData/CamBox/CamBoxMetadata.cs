/*
 * Plain record holding a Guid id, type and data strings, and a timestamp.
 */
namespace LorroRix.ObjectData.CamBox {
    public class CamBoxMetadata {
        public Guid Id { get; set; }
        public string? Type { get; set; }
        public string? Data { get; set; }
        public DateTime Timestamp { get; set; }
    }
}
