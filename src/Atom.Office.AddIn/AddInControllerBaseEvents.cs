namespace Atom.Office.AddIn
{
    public partial class AddInControllerBase
    {
        /// <summary>
        /// Excel application events are listened to only while the license is valid; called again
        /// after each license check, so a handler is never attached twice.
        /// </summary>
        private void SubscribeExcelAppEvents()
        {
            UnsubscribeExelAppEvents();
            if (_app == null || _isValidLicense == null || !_isValidLicense.IsSuccess)
                return;
            _app.SheetBeforeDelete += AppSheetBeforeDelete;
            _app.WorkbookOpen += AppWorkbookOpen;
            _app.WorkbookBeforeSave += AppWorkbookBeforeSave;
            _app.SheetChange += AppSheetChange;
            _app.SheetSelectionChange += AppSheetSelectionChange;
            _app.SheetActivate += App_SheetActivate;
        }

        private void UnsubscribeExelAppEvents()
        {
            if (_app == null)
                return;
            _app.SheetBeforeDelete -= AppSheetBeforeDelete;
            _app.WorkbookOpen -= AppWorkbookOpen;
            _app.WorkbookBeforeSave -= AppWorkbookBeforeSave;
            _app.SheetChange -= AppSheetChange;
            _app.SheetSelectionChange -= AppSheetSelectionChange;
            _app.SheetActivate -= App_SheetActivate;
        }
    }
}
