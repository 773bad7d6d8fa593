/*
 * Persisted data for lap report import that carries no settings; Clone returns a new empty
 * instance.
 */
using System;
using Atom.Core.Persistence;

namespace LorroRix.Client.ObjectData.PersistenceData
{
    [Obsolete]
    public class ImportLapReportPersistenceData : AtomPersistenceData
    {
        public ImportLapReportPersistenceData() : base() { }

        public override object Clone() => new ImportLapReportPersistenceData();
    }
}
