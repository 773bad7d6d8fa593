/*
 * Proxy settings dialog with a choice between a manual proxy string and auto-detect. ProxyEnable
 * maps to that radio pair and then refreshes which inputs are shown. The OK button sets
 * DialogResult to true before closing, while Cancel closes without setting it.
 */
using DevExpress.Xpf.Core;
using System.Windows;
using System.Windows.Controls;

namespace Atom.Mvp.Wpf.Views
{
    public partial class ViewProxy : DXWindow
    {
        /// <summary>
        /// Reads and writes the text box directly, so a value set here is kept even while the box
        /// is hidden.
        /// </summary>
        public string ProxyString
        {
            get => ctrlProxyString.Text;
            set => ctrlProxyString.Text = value;
        }
        public bool ProxyEnable
        {
            get { return rdManual.IsChecked == true; }
            set
            {
                if (value)
                    rdManual.IsChecked = true;
                else
                    rdAutoDetect.IsChecked= true;
                UpdateGUI();
            }
        }

        public ViewProxy() { InitializeComponent(); }

        void UpdateGUI()
        {
            bool isManual = rdManual.IsChecked == true;
            // Hidden rather than Collapsed keeps the layout space, so the dialog does not reflow
            // when the mode changes.
            if(isManual)
            {
                ctrlProxyString.Visibility = Visibility.Visible;
                lblEnterProxy.Visibility = Visibility.Visible;
                lblExampleTitle.Visibility = Visibility.Visible;
                lblExample1.Visibility = Visibility.Visible;
                lblExample2.Visibility = Visibility.Visible;
                lblExample3.Visibility = Visibility.Visible;
            }
            else
            {
                ctrlProxyString.Visibility = Visibility.Hidden;
                lblEnterProxy.Visibility = Visibility.Hidden;
                lblExampleTitle.Visibility = Visibility.Hidden;
                lblExample1.Visibility = Visibility.Hidden;
                lblExample2.Visibility = Visibility.Hidden;
                lblExample3.Visibility = Visibility.Hidden;
            }
     
        }

        void SimpleButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        void BtCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Visibility is recomputed from rdManual alone, so the outcome is the same whichever radio
        /// raised the event.
        /// </summary>
        private void RdAutoDetect_Checked(object sender, RoutedEventArgs e)
        {
            UpdateGUI();
        }
    }
}
