/*
 * Holds a stream's id, URL, login name and password, a recording flag and a nullable list of tag
 * strings.
 */
namespace LorroRix.ObjectData.CamBox {
    public class CamBoxStream {
        public Guid Id { get; set; }
        public string? StreamUrl { get; set; }
        public string? Username { get; set; }
        public string? Password { get; set; }
        public bool IsRecording { get; set; }
        public List<string>? Tags { get; set; }
    }
}
