/*
 * Report class that keeps its data context in two linked forms: the object and an XML string from
 * DataContractSerializer. This lets the context travel with the saved report layout. Setting
 * either property refreshes the other. SerializeProperties writes the string, and
 * DeserializeProperties reads it back through the string setter, which rebuilds the object.
 * Conversion errors are swallowed, leaving the other form at its previous value.
 */
namespace LorroRix.Client.Report.XRControls
{
    using DevExpress.DataAccess.ObjectBinding;
    using DevExpress.Utils.Serializing;
    using LorroRix.Client.ObjectData.PersistenceData.Reports;
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Runtime.Serialization;
    using System.Text;
    using System.Xml;

    public class XtraGridReportLorroRix : DevExpress.XtraReports.UI.XtraReport, IXRControlLorroRix {
        private DataContextPersistenceDataBase _dataContextLorroRix;
        private string _dataContextLorroRixSerialized;

        public bool HasData {
            get { return RowCount > 0; }
        }

        /// <summary>
        /// Assigning the string deserializes it at once; a null string leaves the current object
        /// untouched.
        /// </summary>
        [XtraSerializableProperty]
        public string DataContextLorroRixSerialized {
            get { return _dataContextLorroRixSerialized; }
            set {
                _dataContextLorroRixSerialized = value;
                DeserializeDataContextLorroRix();
            }
        }
        /// <summary>
        /// Hidden from the property grid and saved through the string form. Assigning null leaves
        /// the stored string unchanged, because serialization only runs for a non-null object.
        /// </summary>
        [Browsable(false)]
        public DataContextPersistenceDataBase DataContextLorroRix {
            get { return _dataContextLorroRix; }
            set {
                _dataContextLorroRix = value;
                SerializeDataContextLorroRix();
            }
        }

        /// <summary>
        /// Only an ObjectDataSource gets its inner data source replaced; any other or missing
        /// DataSource makes the call do nothing.
        /// </summary>
        public void RestoreDataSource(object datasource) {
            ObjectDataSource source = DataSource as ObjectDataSource;
            if (source != null) {
                source.DataSource = datasource;
            }
        }

        #region Serialization
        protected override void SerializeProperties(DevExpress.XtraReports.Serialization.XRSerializer serializer) {
            base.SerializeProperties(serializer);
            // Written after the base properties, under the same key that DeserializeProperties
            // reads.
            serializer.SerializeValue("DataContextLorroRixSerialized", DataContextLorroRixSerialized);
        }

        protected override void DeserializeProperties(DevExpress.XtraReports.Serialization.XRSerializer serializer) {
            base.DeserializeProperties(serializer);
            // The stored string is assigned through the property setter, which in turn
            // rebuilds the object form.
            DataContextLorroRixSerialized = (string)serializer.DeserializeValue("DataContextLorroRixSerialized", typeof(string), null);
        }

        private void SerializeDataContextLorroRix() {
            if (_dataContextLorroRix != null) {
                try {
                    // The known types from RegisterTypeService let the serializer write and read
                    // derived context types through the declared base type.
                    DataContractSerializer serializer = new DataContractSerializer(typeof(DataContextPersistenceDataBase), RegisterTypeService.GetKnownTypes());
                    StringBuilder sb = new StringBuilder();
                    using (var xmlWriter = XmlWriter.Create(sb)) {
                        serializer.WriteObject(xmlWriter, _dataContextLorroRix);
                    }
                    // The using block disposes the writer first, which flushes its output into the
                    // builder before it is read.
                    _dataContextLorroRixSerialized = sb.ToString();
                }
                catch (Exception) {
                }
            }
        }
        private void DeserializeDataContextLorroRix() {
            try {
                if (_dataContextLorroRixSerialized != null) {
                    DataContractSerializer serializer = new DataContractSerializer(typeof(DataContextPersistenceDataBase), RegisterTypeService.GetKnownTypes());
                    using (StringReader sr = new StringReader(_dataContextLorroRixSerialized)) {
                        using (XmlReader reader = XmlReader.Create(sr)) {
                            // A root of another type becomes null through the as cast, and that
                            // null then replaces the current object.
                            _dataContextLorroRix = serializer.ReadObject(reader) as DataContextPersistenceDataBase;
                        }
                    }
                }
            }
            catch (Exception) {
            }
        }
        #endregion

    }
}
