using System.Threading;
using System.Windows;

namespace Atom.Mvp.Wpf
{
    /// <summary>
    /// DispatcherHelper class.
    /// </summary>
    public static class DispatcherHelper
    {
        /// <summary>
        /// IsUIThread method.
        /// </summary>
        public static bool IsUIThread()
        {
            // Needs Application.Current. Outside a running WPF application it is null and this
            // line throws.
            return Thread.CurrentThread == Application.Current.Dispatcher.Thread;
        }
    }
}
