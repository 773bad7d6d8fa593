/*
 * Stores one database file path and overrides the base persistence type's Clone by copying that
 * path into a new instance.
 */
using Atom.Core.Persistence;

namespace LorroRix.Client.ObjectData.PersistenceData;

public class SelectEventToImportPersistenceData : AtomPersistenceData
{
    #region Public methods

    #region AtomPersistenceData Members

    public override object Clone()
    {
        return new SelectEventToImportPersistenceData() { DbFilePath = DbFilePath };
    }

    #endregion

    #endregion

    #region constructors

    public SelectEventToImportPersistenceData()
    {
    }

    #endregion

    public string DbFilePath { get; set; }
}
