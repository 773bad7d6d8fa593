/*
 * Text messages are read per session or per record, written singly or in a batch, and deleted by
 * ids or for one record. One message can be found by its record and a start and end time.
 */
using LorroRix.ObjectData;

namespace LorroRix.IDatabase.Repositories;

public interface ITextMessageRepo
{
    IEnumerable<TextMessage> GetAllTextMessageBySession(long sessionId);
    IEnumerable<TextMessage> GetAllTextMessageByRecord(long recordId);
    TextMessage GetTextMessageByRecordAndTime(long recordId, DateTime startTime, DateTime endTime);
    TextMessage SetTextMessage(TextMessage rm);
    IEnumerable<TextMessage> SetTextMessages(IEnumerable<TextMessage> rms);
    bool DeleteAllTextMessage(IEnumerable<long> ids);
    bool DeleteAllTextMessageByRecord(long recordId);
}
