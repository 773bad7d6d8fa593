/*
 * Declares text message requests, the tags of a session, the current message, an initializing flag
 * and a cross-thread bindable list of view models.
 */
namespace LorroRix.Client.IService.Service;

public interface IServiceTextMessage
{
    void AskSetTextMessages(IEnumerable<TextMessage> textMessages);
    TextMessageViewModel CurrentTextMessage { get; }
    IEnumerable<string> GetAllTags(long sessionId);
    bool IsInitializing { get; }
    ITextMessageManager TextMsgMng { get; }
    CrossThreadBindingList<TextMessageViewModel> ViewModelMessages { get; }
}
