using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Atom.Mvp.Wpf.Views;
using DevExpress.Xpf.Reports.UserDesigner;
using DevExpress.XtraReports.UI;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.Client.Resources;

namespace LorroRix.Client.View
{
    /// <summary>
    /// Ids the reporting view looks up.
    /// </summary>
    public static class LookupIds
    {
        /// <summary>
        /// Data context of a report control not bound to any view data yet.
        /// </summary>
        public const string DataContextId_New = "New";
    }

    /// <summary>
    /// Temp files of the reports opened in the designer: one layout file per report id, which
    /// remembers the report it was made for.
    /// </summary>
    public static class TempFileManager
    {
        private static readonly ConcurrentDictionary<string, ReportViewModel> Reports = new ConcurrentDictionary<string, ReportViewModel>();

        public static string GetReportTempFilePath(ReportViewModel vm)
        {
            string path = Path.Combine(Path.GetTempPath(), "LorroRix", "Reports", $"Report_{vm?.ReportId ?? 0}.repx");
            if (vm != null)
                Reports[path] = vm;
            return path;
        }

        public static ReportViewModel GetReport(string path) => Reports.TryGetValue(path, out ReportViewModel vm) ? vm : null;
    }

    /// <summary>
    /// The open reports of the designer, found by the ReportViewModel in their Tag.
    /// </summary>
    public static class ReportDesignerExtensions
    {
        /// <summary>
        /// Writes the layout to its temp file and opens the report read from it as the active
        /// document; the report carries the ReportViewModel the path was made for.
        /// </summary>
        public static void OpenReport(this ReportDesigner designer, byte[] reportContent, string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, reportContent);
            XtraReport report = new XtraReport();
            using (FileStream stream = File.OpenRead(path))
                report.LoadLayoutFromXml(stream);
            ReportViewModel vm = TempFileManager.GetReport(path);
            report.Tag = vm;
            report.DisplayName = vm?.ReportName ?? report.DisplayName;
            designer.OpenDocument(report);
        }

        public static bool IsDocumentOpen(this ReportDesigner designer, ReportViewModel vm) => vm != null && designer.IsDocumentOpen(vm.ReportId);

        public static bool IsDocumentOpen(this ReportDesigner designer, long reportId)
        {
            return designer.Documents.Any(d => d.Report?.Tag is ReportViewModel vm && vm.ReportId == reportId);
        }

        /// <summary>
        /// Asks the new name; on OK the active report (when it has the old name) takes it and the
        /// callback gets it. Returns whether a name was given.
        /// </summary>
        public static bool RenameActiveReport(this ReportDesigner designer, string name, System.Action<bool, string> callback)
        {
            SimpleInputBox inputBox = new SimpleInputBox("Umbenennen", "Neuer Name der Vorlage:", name);
            if (inputBox.ShowDialog() != true || string.IsNullOrWhiteSpace(inputBox.InputValue))
                return false;
            string newName = inputBox.InputValue.Trim();
            XtraReport report = designer.ActiveDocument?.Report;
            if (report != null && report.DisplayName == name)
                report.DisplayName = newName;
            callback?.Invoke(true, newName);
            return true;
        }
    }

    /// <summary>
    /// Dialog to tick the cars whose data a report shows.
    /// </summary>
    public class SelectCarsBox : Window
    {
        private readonly ListBox _list = new ListBox { SelectionMode = SelectionMode.Multiple, DisplayMemberPath = nameof(CarViewModel.CarNumber), MinHeight = 200 };

        public SelectCarsBox(string title, IEnumerable<CarViewModel> allCars, IEnumerable<CarViewModel> currentCars)
        {
            Title = title;
            Width = 350;
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            _list.ItemsSource = allCars?.ToList();
            foreach (CarViewModel car in currentCars ?? Enumerable.Empty<CarViewModel>())
                _list.SelectedItems.Add(car);

            Button ok = new Button { Content = "OK", IsDefault = true, Width = 80, Margin = new Thickness(5) };
            ok.Click += (s, e) => DialogResult = true;
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(ok);
            buttons.Children.Add(new Button { Content = Strings.Cancel, IsCancel = true, Width = 80, Margin = new Thickness(5) });
            DockPanel panel = new DockPanel { Margin = new Thickness(5) };
            DockPanel.SetDock(buttons, Dock.Bottom);
            panel.Children.Add(buttons);
            panel.Children.Add(_list);
            Content = panel;
        }

        /// <summary>
        /// The ticked cars, once the dialog is closed with OK.
        /// </summary>
        public IEnumerable<CarViewModel> SelectedCars => DialogResult == true ? _list.SelectedItems.Cast<CarViewModel>().ToList() : null;
    }
}
