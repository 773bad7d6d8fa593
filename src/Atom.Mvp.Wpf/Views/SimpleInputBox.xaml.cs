/*
 * Modal prompt showing a title, a question and an editable default answer. The answer is
 * preselected once rendered, and OK returns true as the dialog result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MessageBox = System.Windows.MessageBox;

namespace Atom.Mvp.Wpf.Views
{

    public partial class SimpleInputBox
    {
        public SimpleInputBox(string title, string inputQuestion, string defaultInput)
        {
            InitializeComponent();
            Title = title;
            lbQuestion.Content = inputQuestion;
            tbInput.Text = defaultInput;

            ContentRendered += SimpleInputBox_ContentRendered;
        }

        public string InputValue => tbInput.Text;

        private void SimpleInputBox_ContentRendered(object sender, EventArgs e)
        {
            // Runs after rendering so the selection and focus take effect; typing then replaces
            // the default text.
            tbInput.SelectAll();
            tbInput.Focus();
        }

        private void BtOk_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog and returns true from
            // it.
            DialogResult = true;
        }
    }
}
