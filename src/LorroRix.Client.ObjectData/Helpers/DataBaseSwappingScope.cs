/*
 * Marks through one static flag that a database swap is in progress, for as long as the outermost
 * scope lives.
 */
using System;

namespace LorroRix.Client.ObjectData.Helpers
{
    public class DatabaseSwappingScope : IDisposable
    {
        private static bool _isSwappingDatabase;

        private readonly bool _isNestedScope;

        public DatabaseSwappingScope()
        {
            // A scope opened while the flag is already set is nested.
            if (_isSwappingDatabase)
            {
                _isNestedScope = true;
            }
            _isSwappingDatabase = true;
        }

        public static bool IsSwappingDatabase => _isSwappingDatabase;

        public void Dispose()
        {
            // A nested scope leaves the flag set, so only the outermost Dispose clears it.
            if (!_isNestedScope)
            {
                _isSwappingDatabase = false;
            }
        }
    }
}
