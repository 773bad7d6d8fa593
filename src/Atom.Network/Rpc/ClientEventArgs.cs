/*
 * Event data that carries the exception behind a client event, which cannot be changed after
 * construction.
 */
using System;

namespace Atom.Network.Rpc
{
    public class ClientEventArgs : EventArgs
    {
        public ClientEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; }
    }
}
