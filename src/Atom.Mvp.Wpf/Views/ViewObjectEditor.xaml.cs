/*
 * Object editor view that only loads its XAML layout when constructed.
 */
using System.Windows;
using Atom.Mvp.Wpf.Views.Interfaces;
namespace Atom.Mvp.Wpf.Views
{
    public partial class ViewObjectEditor : ViewBaseWpf, IViewObjectEditor
    {
        public ViewObjectEditor() { InitializeComponent(); }

    }
}
