/*
 * When the view refreshes, opens the ChangeLog.txt file found through the application path, and
 * closes the view when that file does not exist.
 */
using Atom.Core;
using Atom.Mvp.Wpf;
using LorroRix.Client.IView.View;
using System.IO;

namespace LorroRix.Client.Presenter
{
    public class PresenterChangeLog : PresenterBaseWpf<IViewChangeLog>
    {
        public PresenterChangeLog(IViewChangeLog aView)
            : base(aView)
        {
        }

        public override void Refresh()
        {
            var changeLogPath = PathTools.GetFullPathFromApplication(@"ChangeLog.txt");

            if (File.Exists(changeLogPath))
            {
                View!.OpenChangeLog(changeLogPath);
            }
            else
            {
                CloseView();
            }
        }
    }
}
