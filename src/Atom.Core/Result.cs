namespace Atom.Core
{
    /// <summary>
    /// Result of an operation: success, or failure with its error message.
    /// </summary>
    public class Result
    {
        protected Result(bool isSuccess, string errorMsg)
        {
            IsSuccess = isSuccess;
            ErrorMsg = errorMsg;
        }

        public bool IsSuccess { get; }

        public bool IsFailure => !IsSuccess;

        public string ErrorMsg { get; }

        public static Result Ok() => new Result(true, string.Empty);

        public static Result<T> Ok<T>(T value) => new Result<T>(value, true, string.Empty);

        public static Result Fail(string errorMsg) => new Result(false, errorMsg);

        public static Result<T> Fail<T>(string errorMsg) => new Result<T>(default, false, errorMsg);
    }

    /// <summary>
    /// Result carrying a value when it succeeded.
    /// </summary>
    public class Result<T> : Result
    {
        private readonly T _value;

        protected internal Result(T value, bool isSuccess, string errorMsg)
            : base(isSuccess, errorMsg)
        {
            if (isSuccess)
                _value = value;
        }

        /// <summary>
        /// Success when a value is given; the message names the value (or tells why it is missing).
        /// </summary>
        public Result(T value, string msg)
            : this(value, value != null, msg)
        {
        }

        public T Value => IsSuccess ? _value : default;
    }
}
