/*
 * Contract for report controls that carry a persisted data context, marked for DevExpress
 * serialization, and that can have their data source restored afterwards.
 */
namespace LorroRix.Client.Report.XRControls
{
    using DevExpress.Utils.Serializing;
    using LorroRix.Client.ObjectData.PersistenceData.Reports;

    public interface IXRControlLorroRix {
        [XtraSerializableProperty]
        DataContextPersistenceDataBase DataContextLorroRix { get; set; }

        void RestoreDataSource(object datasource);
    }
}
