/*
 * Kind of media stream: video (0) or audio (1).
 */
namespace LorroRix.StaticData
{
    public enum MediaStreamType
    {
        Video = 0,
        Audio = 1,
    }
}
