// Stand-in for the third-party WPF report designer, its diagram items and wizard services: holds
// the open documents and their state; the designer is not drawn and opens nothing by itself.
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using DevExpress.XtraReports.UI;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/reports/userdesigner", "DevExpress.Xpf.Reports.UserDesigner")]

namespace DevExpress.Xpf.Diagram
{
    public class DiagramItem : Control { }

    public class DiagramControl : Control
    {
        /// <summary>
        /// Always empty in this stub, whatever is selected, while the library's diagram lists its
        /// selected items here.
        /// </summary>
        public ReadOnlyCollection<DiagramItem> SelectedItems { get; } = new(new List<DiagramItem>());
    }
}

namespace DevExpress.Xpf.Reports.UserDesigner.XRDiagram
{
    public class XRDiagramControl : DevExpress.Xpf.Diagram.DiagramControl
    {
        internal bool HasChanges { get; private set; }
        public void SetHasChanges(bool value) => HasChanges = value;
    }

    public class XRChartDiagramItem : DevExpress.Xpf.Diagram.DiagramItem
    {
        public XRChart XRObject { get; set; }
    }

    public class XRSubreportDiagramItem : DevExpress.Xpf.Diagram.DiagramItem
    {
        public XRSubreport XRObject { get; set; }
    }
}

namespace DevExpress.Xpf.Reports.UserDesigner
{
    using DevExpress.Xpf.Reports.UserDesigner.XRDiagram;

    public class ReportDesignerDocumentEventArgs : EventArgs
    {
        public ReportDesignerDocumentEventArgs(ReportDesignerDocument document) { Document = document; }
        public ReportDesignerDocument Document { get; }
    }

    public class ReportDesignerDocumentClosingEventArgs : CancelEventArgs
    {
        public ReportDesignerDocumentClosingEventArgs(ReportDesignerDocument document) { Document = document; }
        public ReportDesignerDocument Document { get; }
        public bool ShowConfirmationMessageIfDocumentContainsUnsavedChanges { get; set; } = true;
    }

    public class ReportClonedEventArgs : EventArgs
    {
        public XtraReport Cloned { get; set; }
    }

    /// <summary>Changes made on a document through its MakeChanges.</summary>
    public class ReportChangeService
    {
        public ICommand CreateCommand(string commandName) => null;
        public void SetShowInLegend(IEnumerable<object> series, bool value) { }
    }

    public class ReportDesignerDocument
    {
        public XtraReport Report { get; set; }
        public XRDiagramControl Diagram { get; } = new();
        public bool HasChanges => Diagram.HasChanges;
        public event EventHandler<ReportDesignerDocumentEventArgs> Loaded;
        public event EventHandler<ReportClonedEventArgs> ReportCloned;
        public event EventHandler<ReportDesignerDocumentClosingEventArgs> Closing;
        public void MakeChanges(Action<ReportChangeService> changes) { changes(new ReportChangeService()); Diagram.SetHasChanges(true); }
        /// <summary>
        /// Shows no save dialog and writes no file here, while the library saves the document under
        /// a name the user picks.
        /// </summary>
        public void SaveAs() { }
        public void RestoreLayoutFromXml(string path) { }
    }

    public class ReportDesignerViewBase { }

    public class ReportDesignerBrowserView : ReportDesignerViewBase
    {
        public bool CloseWindowWhenLastTabIsClosed { get; set; } = true;
    }

    /// <summary>Designer commands; derived classes override the document actions.</summary>
    public class ReportDesignerCommands
    {
        public ReportDesigner Designer { get; internal set; }
        public ICommand SaveDocumentCommand => new DelegateCommand(SaveDocument);
        protected virtual bool CanNewDocument() => true;
        protected virtual void SaveDocument() { }
        protected virtual void SaveDocumentAs() { }
        protected virtual void OpenDocument() { }

        sealed class DelegateCommand(Action action) : ICommand
        {
            public event EventHandler CanExecuteChanged { add { } remove { } }
            public bool CanExecute(object parameter) => true;
            public void Execute(object parameter) => action();
        }
    }

    public class ReportDesigner : Control
    {
        ReportDesignerCommands _commands;

        public static void UnregisterControl<T>() { }
        public ReportDesignerViewBase View { get; set; }
        public ObservableCollection<ReportDesignerDocument> Documents { get; } = new();
        public ReportDesignerDocument ActiveDocument { get; set; }
        public bool HasChanges => Documents.Any(d => d.HasChanges);
        public ObservableCollection<object> RibbonCustomizationActions { get; } = new();
        public event EventHandler<ReportDesignerDocumentEventArgs> DocumentOpened;

        public ReportDesignerCommands Commands
        {
            get => _commands;
            set { _commands = value; if (value != null) value.Designer = this; }
        }

        /// <summary>The stand-in has no open-file user interface: nothing is opened.</summary>
        public void OpenDocument(Action<ReportDesignerDocument> opened) { }

        /// <summary>Adds the report as the active document and raises DocumentOpened.</summary>
        public ReportDesignerDocument OpenDocument(XtraReport report)
        {
            var document = new ReportDesignerDocument { Report = report };
            Documents.Add(document);
            ActiveDocument = document;
            DocumentOpened?.Invoke(this, new ReportDesignerDocumentEventArgs(document));
            return document;
        }
    }
}

namespace DevExpress.Xpf.DataAccess.DataSourceWizard
{
    public interface IDataSourceWizardCustomizationService
    {
        bool TryCreateDataSource(DevExpress.DataAccess.Wizard.Model.IDataSourceModel model, out object dataSource, out string dataMember);
    }
}

namespace DevExpress.Xpf.Reports.UserDesigner.ReportWizard
{
    public interface IWizardCustomizationService : DevExpress.Xpf.DataAccess.DataSourceWizard.IDataSourceWizardCustomizationService
    {
        bool TryCreateReport(DevExpress.XtraReports.Wizards.XtraReportModel model, out XtraReport report);
    }
}
