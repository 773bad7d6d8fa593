/*
 * Code-behind for the text message editor, which reports unsaved edits and new tags to the
 * presenter. Text, check item and combo box changes set the presenter's HasChanges to true, and
 * the save editor's handler resets it to false. A value typed into the combo box is sent to the
 * presenter as a new tag.
 */
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Editors;
using LorroRix.Client.IView.Presenter;
using LorroRix.Client.IView.View;
using LorroRix.Client.View.Base;
using System.Windows;
using System.Windows.Controls;

namespace LorroRix.Client.View
{
    public partial class ViewEditTextMessage : ViewWpfDevExpress, IViewEditTextMessage
    {
        public ViewEditTextMessage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// If Presenter is null or not an IPresenterEditTextMessage, the flag is not updated and
        /// nothing happens.
        /// </summary>
        private void UpdateHasChanges(bool hasChanges)
        {
            if (Presenter is IPresenterEditTextMessage presenterEditTextMessage)
            {
                presenterEditTextMessage.HasChanges = hasChanges;
            }
        }

        /// <summary>
        /// This handler clears the flag rather than setting it, marking the content as unchanged.
        /// </summary>
        private void TextEditSave_OnSelectAndFocusFirstEmpty(object sender, RoutedEventArgs e)
        {
            UpdateHasChanges(false);
        }

        private void TextBoxMultiLine_OnTextChanged(object sender, TextChangedEventArgs e) => UpdateHasChanges(true);

        private void BarCheckItem_OnCheckedChanged(object sender, ItemClickEventArgs e) => UpdateHasChanges(true);

        private void ComboBoxEdit_OnEditValueChanged(object sender, EditValueChangedEventArgs e) => UpdateHasChanges(true);

        /// <summary>
        /// DevExpress raises ProcessNewValue when the typed text matches no item in the list. The
        /// typed DisplayText goes to AddNewTag, and without a matching presenter it is ignored.
        /// </summary>
        private void ComboBoxEdit_OnProcessNewValue(DependencyObject sender, ProcessNewValueEventArgs e)
        {
            if (Presenter is IPresenterEditTextMessage presenterEditTextMessage) 
            {
                presenterEditTextMessage.AddNewTag(e.DisplayText);
            }
        }
    }
}
