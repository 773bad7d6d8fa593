/*
 * Grid of text messages: the presenter sets the title and the selected row, and a row double-click
 * or the play button hands the current message back to the presenter to edit or to play.
 */
using System.Windows;
using DevExpress.Xpf.Grid;
using LorroRix.Client.IView.Presenter;
using LorroRix.Client.IView.View;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.Client.View.Base;

namespace LorroRix.Client.View
{
    public partial class ViewTextMessages : ViewWpfDevExpress, IViewTextMessages
    {
        public ViewTextMessages()
        {
            InitializeComponent();
            Title = "Text messages";
        }

        /// <summary>
        /// InvokeAsync lets the presenter call from any thread without waiting on the UI thread.
        /// </summary>
        public void SetTitle(string title) => Dispatcher.InvokeAsync(() => Title = title);

        public void SetCurrentItem(TextMessageViewModel item) => Dispatcher.InvokeAsync(() => gridTextMessages.CurrentItem = item);

        private void TableView_RowDoubleClick(object sender, RowDoubleClickEventArgs e)
        {
            // Nothing happens without a text-messages presenter or a current row.
            if (Presenter is IPresenterTextMessages presenter && gridTextMessages.CurrentItem is TextMessageViewModel vm)
                presenter.EditMessage(vm);
        }

        private void ButtonPlay_Click(object sender, RoutedEventArgs e)
        {
            if (Presenter is IPresenterTextMessages presenter && gridTextMessages.CurrentItem is TextMessageViewModel vm)
                presenter.PlayAudio(vm);
        }
    }
}
