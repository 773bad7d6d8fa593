namespace LorroRix.Client.Report.XRControls
{
    using DevExpress.Utils.Serializing;
    using DevExpress.XtraReports.UI;
    using LorroRix.Client.ObjectData.PersistenceData.Reports;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Runtime.Serialization;
    using System.Text;
    using System.Xml;

    /// <summary>
    /// Print chart made from a screen chart. It carries the view data context in its layout (as XML
    /// text, like XtraGridReportLorroRix) so its series data can be fetched again once the layout
    /// is loaded.
    /// </summary>
    public class XRChartLorroRix : XRChart, IXRControlLorroRix {
        private DataContextPersistenceDataBase _dataContextLorroRix;
        private string _dataContextLorroRixSerialized;

        /// <summary>
        /// True when the series are per driver, named "car number-driver"; else one series per car,
        /// named by car number.
        /// </summary>
        [XtraSerializableProperty]
        public bool IsDriverModeSeries { get; set; }

        [XtraSerializableProperty]
        public string DataContextLorroRixSerialized {
            get { return _dataContextLorroRixSerialized; }
            set {
                _dataContextLorroRixSerialized = value;
                try {
                    if (value != null) {
                        using (XmlReader reader = XmlReader.Create(new StringReader(value))) {
                            _dataContextLorroRix = CreateSerializer().ReadObject(reader) as DataContextPersistenceDataBase;
                        }
                    }
                }
                catch (Exception) {
                }
            }
        }

        [Browsable(false)]
        public DataContextPersistenceDataBase DataContextLorroRix {
            get { return _dataContextLorroRix; }
            set {
                _dataContextLorroRix = value;
                if (value != null) {
                    try {
                        StringBuilder sb = new StringBuilder();
                        using (var xmlWriter = XmlWriter.Create(sb)) {
                            CreateSerializer().WriteObject(xmlWriter, value);
                        }
                        _dataContextLorroRixSerialized = sb.ToString();
                    }
                    catch (Exception) {
                    }
                }
            }
        }

        /// <summary>
        /// The graph data sources give one data table per series, keyed by the series id that the
        /// export put in each series Tag. Series without a matching entry keep their data.
        /// </summary>
        public void RestoreDataSource(object datasource) {
            if (datasource is IDictionary<string, object> seriesData) {
                foreach (DevExpress.XtraCharts.Series serie in Series) {
                    if (serie.Tag is string key && seriesData.TryGetValue(key, out object data)) {
                        serie.DataSource = data;
                    }
                }
            }
        }

        private static DataContractSerializer CreateSerializer() {
            return new DataContractSerializer(typeof(DataContextPersistenceDataBase), RegisterTypeService.GetKnownTypes());
        }
    }
}
