using Atom.Mvp;

namespace LorroRix.Client.Presenter
{
    /// <summary>
    /// Titles of views that can be opened several times.
    /// </summary>
    public static class PresenterTitles
    {
        /// <summary>
        /// The title, numbered like the view's tab when the tab text carries a number after an
        /// underscore: a tab "x_1" gives "title_2"; any other tab gives the plain title.
        /// </summary>
        public static string GetMultiViewTitle(this IPresenter presenter, string title)
        {
            var tag = presenter.ViewInterface?.TabText?.Split('_');
            return tag?.Length == 2 && int.TryParse(tag[1], out int number) ? $"{title}_{number + 1}" : title;
        }
    }
}
