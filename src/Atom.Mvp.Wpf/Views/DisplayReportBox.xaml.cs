/*
 * Shows a report window whose constructor sets the title, button caption, text and size, scrolls
 * the text to its end once the window first renders, and closes with a true result when the button
 * is clicked.
 */
using DevExpress.Xpf.Core;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Atom.Mvp.Wpf.Views
{
    /// <summary>
    /// Logique d'interaction pour DisplayReportBox.xaml
    /// </summary>
    public partial class DisplayReportBox : DXWindow
    {
        public DisplayReportBox(string title, string buttonText, string text, int defaultWidth = 600, int defaultHeight = 400)
        {
            InitializeComponent();
            this.Title = title;
            this.btOk.Content = buttonText;
            this.tbText.Text = text;
            this.Width = defaultWidth;
            this.Height = defaultHeight;
            // Scrolling waits for ContentRendered, so that the text has been laid out before it is
            // moved to its last line.
            this.ContentRendered += DisplayReportBox_ContentRendered;
        }

        private void DisplayReportBox_ContentRendered(object sender, EventArgs e)
        {
            this.tbText.ScrollToEnd();
        }

        private void BtOk_Click(object sender, RoutedEventArgs e)
        {
            // On a window opened with ShowDialog, setting DialogResult closes it and makes
            // ShowDialog return true.
            this.DialogResult = true;
        }
    }
}
