// Stand-in for Excel-DNA (ExcelDna.Integration): the bridge between Excel and a .NET add-in.
// ExcelDnaUtil.Application is the in-memory Excel of the Office interop stand-in (settable by the
// host); macros queued with ExcelAsyncUtil run at once on the calling thread; loading a COM add-in
// does Excel's part for the ribbon: asks for its ribbon XML, then calls its onLoad callback.
using System.Reflection;
using System.Xml.Linq;
using ExcelDna.Integration.CustomUI;

namespace ExcelDna.Integration
{
    public interface IExcelAddIn
    {
        void AutoOpen();
        void AutoClose();
    }

    public delegate void ExcelAction();

    public static class ExcelDnaUtil
    {
        public static object Application { get; set; } = new Microsoft.Office.Interop.Excel.Application();
        public static string XllPath { get; set; } = Path.ChangeExtension(Environment.ProcessPath ?? "AddIn", ".xll");
    }

    public static class ExcelAsyncUtil
    {
        public static void QueueAsMacro(ExcelAction action) => action();
    }

    public static class XlCall
    {
        public const int xlGetName = 9 | 0x4000;

        /// <summary>Only xlGetName (the add-in's file path) is supported.</summary>
        public static object Excel(int xlFunction, params object[] parameters) =>
            xlFunction == xlGetName ? ExcelDnaUtil.XllPath : throw new NotSupportedException("XlCall function " + xlFunction);
    }

    public class ExcelComAddIn
    {
        public virtual void OnBeginShutdown(ref Array custom) { }
    }

    public static class ExcelComAddInHelper
    {
        public static void LoadComAddIn(ExcelComAddIn addIn)
        {
            var type = addIn.GetType();
            var xml = type.GetMethod("GetCustomUI", new[] { typeof(string) })?.Invoke(addIn, new object[] { "Microsoft.Excel.Workbook" }) as string;
            if (string.IsNullOrEmpty(xml)) return;
            string onLoad;
            try { onLoad = XDocument.Parse(xml).Root?.Attribute("onLoad")?.Value; }
            catch (System.Xml.XmlException) { return; } // Excel shows no ribbon for invalid XML
            if (onLoad != null) type.GetMethod(onLoad, BindingFlags.Public | BindingFlags.Instance)?.Invoke(addIn, new object[] { new RibbonUI() });
        }

        private sealed class RibbonUI : IRibbonUI
        {
            public void Invalidate() { }
            public void ActivateTab(string ControlID) { }
        }
    }
}

namespace ExcelDna.Integration.CustomUI
{
    public interface IRibbonControl
    {
        string Id { get; }
    }

    public interface IRibbonUI
    {
        void Invalidate();
        void ActivateTab(string ControlID);
    }
}
