/*
 * An exception type that hands the caller's message straight to the base Exception.
 */
using System;

namespace Atom.LibRecord.Exceptions
{
    public class InvalidRecordFolderException : Exception
    {
        public InvalidRecordFolderException(string message) : base(message)
        {
        }
    }
}
