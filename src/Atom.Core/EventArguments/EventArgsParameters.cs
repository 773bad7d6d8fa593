/*
 * Event argument classes that carry one, two or three typed values, or a single object. Every
 * value is set in the constructor and cannot change afterwards; the cancel flag is the only state
 * that can change.
 */
namespace Atom.Core.EventArguments
{
    public class EventArgsOneParameter<T> : EventArgs
    {
        public EventArgsOneParameter(T arg)
        {
            Arg = arg;
        }

        public T Arg { get; }
    }

    /// <summary>
    /// One argument; a handler calls Cancel to stop the action the event announces.
    /// </summary>
    public class EventArgsOneParameterCancellable<T> : EventArgsOneParameter<T>
    {
        public EventArgsOneParameterCancellable(T arg)
            : base(arg)
        {
        }

        /// <summary>
        /// Starts false, and Cancel can only set it, never clear it, so once any handler cancels,
        /// the flag stays set.
        /// </summary>
        public bool IsCancelled { get; private set; }

        public void Cancel()
        {
            IsCancelled = true;
        }
    }

    public class EventArgsTwoParameters<T1, T2> : EventArgs
    {
        public EventArgsTwoParameters(T1 firstArg, T2 secondArg)
        {
            FirstArg = firstArg;
            SecondArg = secondArg;
        }

        public T1 FirstArg { get; }

        public T2 SecondArg { get; }
    }

    /// <summary>
    /// Derives from the two-value class, so code that takes EventArgsTwoParameters&lt;T1, T2&gt;
    /// also accepts it and reads the first two values.
    /// </summary>
    public class EventArgsThreeParameters<T1, T2, T3> : EventArgsTwoParameters<T1, T2>
    {
        public EventArgsThreeParameters(T1 firstArg, T2 secondArg, T3 thirdArg)
            : base(firstArg, secondArg)
        {
            ThirddArg = thirdArg;
        }

        public T3 ThirddArg { get; }
    }

    public class ObjectEventArgs : EventArgs
    {
        public ObjectEventArgs(object value)
        {
            Value = value;
        }

        public object Value { get; }
    }
}
