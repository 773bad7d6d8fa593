/*
 * An exception type that hands the caller's message straight to the base Exception.
 */
using System;

namespace Atom.LibRecord.Exceptions
{
    public class RecordItemNotFoundException : Exception
    {
        public RecordItemNotFoundException(string message) : base(message)
        {
        }
    }
}
