/*
 * Reads events from a database file: it lists them wrapped in a Result, or imports one event by id
 * with an error message.
 */
using Atom.Core;
using Atom.Mvp;
using LorroRix.ObjectData;
using System.Collections.Generic;

namespace LorroRix.IService
{
    public interface IServiceImport : Atom.Mvp.IService
    {
        Event ImportEvent(string dbFilePath, long eventId, out string errorMsg);
        Result<IEnumerable<Event>> LoadEventsFromDbFile(string dbFilePath);
    }
}
