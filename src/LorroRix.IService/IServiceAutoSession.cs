/*
 * Lets callers turn automatic sessions on or off and set their filter on the current data stream.
 */
namespace LorroRix.IService
{
    public interface IServiceAutoSession
    {
        public void SetAutoSessionEnabledOnCurrentDataStream(bool autoSessionEnabled);
        public void SetAutoSessionFilterOnCurrentDataStream(string autoSessionFilter);
    }
}
