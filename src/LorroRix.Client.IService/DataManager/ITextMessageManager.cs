/*
 * Declares a TextMessage store keyed by long with per-session listing, get, set and delete.
 */
namespace LorroRix.Client.IService.DataManager;

public interface ITextMessageManager : IReadOnlyDataManager<long, TextMessage>
{
    void DeleteTextMessage(long id);
    IEnumerable<TextMessage> GetAllTextMessageBySession(long sessionId);
    TextMessage GetTextMessage(long id);
    void SetTextMessage(TextMessage item);
}
