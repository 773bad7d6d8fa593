namespace Atom.Core
{
    /// <summary>
    /// Guards a programmatic update: while it runs, IsUpdating tells change handlers that the change
    /// does not come from the user; a nested update is skipped.
    /// </summary>
    public class DoUpdateWork
    {
        private int _depth;

        public bool IsUpdating => _depth > 0;

        public void DoWorkIfNotUpdating(Action work)
        {
            if (IsUpdating || work == null)
                return;
            _depth++;
            try
            {
                work();
            }
            finally
            {
                _depth--;
            }
        }
    }
}
