using System;

namespace Atom.Office.AddIn.Utils
{
    /// <summary>
    /// Represents a scope for a menu call.
    /// </summary>
    public class MenuCallScope : IDisposable
    {
        /// <summary>
        /// Static, so the flag is shared by every scope, and scopes are assumed to be used from a
        /// single thread.
        /// </summary>
        private static bool _menuIsCalling;
        private readonly bool _isNestedScope;

        public MenuCallScope()
        {
            // An inner scope leaves the flag alone on dispose, so only the outermost scope clears
            // it.
            if (_menuIsCalling)
                _isNestedScope = true;

            _menuIsCalling = true;
        }
 
        /// <summary>
        /// Gets a value indicating whether the menu is currently being called.
        /// </summary>
        public static bool MenuIsCalling { get { return _menuIsCalling; } }
  
        public void Dispose()
        {
            // Reset the MenuIsCalling flag to false if it's not a nested scope
            if (!_isNestedScope)
                _menuIsCalling = false;
        }
    }
}
