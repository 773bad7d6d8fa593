/*
 * An exception type with a fixed message that takes no arguments and carries no data.
 */
using System;

namespace Atom.LibRecord.Exceptions
{
    public class NoFirstPcrFoundException : Exception
    {
        public NoFirstPcrFoundException() : base("No first PCR found")
        {
        }
    }
}
