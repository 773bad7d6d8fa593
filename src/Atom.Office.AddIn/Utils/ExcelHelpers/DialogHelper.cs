using Application = Microsoft.Office.Interop.Excel.Application;
using MessageBox = System.Windows.Forms.MessageBox;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using DialogResult = System.Windows.Forms.DialogResult;
using System.Windows.Forms;
using System;

namespace Atom.Office.AddIn.Utils.ExcelHelpers;

public static class DialogHelper
{
    public static bool ShowModalYesNoDialog(this Application app, string caption, string message)
    {
        // With no application there is no owner window, so no dialog is shown and the answer
        // counts as No.
        if (app == null) 
            return false;

        // Ensure the main form owns the dialog
        var mainForm = new NativeWindow();
        // The spreadsheet window handle is attached to a NativeWindow so the message box is owned
        // by that window and stays in front of it.
        mainForm.AssignHandle(new IntPtr(app.Hwnd));
        // Show a modal Yes/No dialog
        DialogResult result = MessageBox.Show(mainForm, message, caption, MessageBoxButtons.YesNo);
        mainForm.ReleaseHandle();

        // Closing the box any way other than Yes returns false.
        if (result == DialogResult.Yes)
            // Yes
            return true;
        else
            // No
            return false;
    }

    public static void ShowModalOkOnlyDialog(this Application app, string caption, string message)
    {
        // Without an application no dialog is shown.
        if (app == null) 
            return;

        // Ensure the main form owns the dialog
        var mainForm = new NativeWindow();
        mainForm.AssignHandle(new IntPtr(app.Hwnd));
        // Show a modal OK dialog
        MessageBox.Show(mainForm, message, caption, MessageBoxButtons.OK);
        mainForm.ReleaseHandle();
    }
}
