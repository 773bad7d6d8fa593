/*
 * Contract for a named data source kept as bytes: it reports file, change, load and enable state,
 * exports its values to bytes, reloads them from bytes and lists key revisions.
 */
using Atom.Core;
using System.Collections.Generic;

namespace Atom.Mvp.DataManager
{
    public interface IPersistantDataManager
    {
        string DatasourceName { get; }

        bool HasChanged { get; }

        string FileName { get; }

        bool IsLoaded { get; }
        bool IsEnabled { get; }

        void SetIsLocalMode(bool isLocalMode);

        void SetIsEnabled(bool isEnabled);

        void ResetHasChanged();

        void ResetIsLoaded();

        void SetDatasourceName(string datasourceName);

        byte[] ValuesToBytes();

        IEnumerable<GuidRevision> GetDatamanagerKeyRevisions();

        Core.Result LoadBytes(byte[] data);
    }
}
