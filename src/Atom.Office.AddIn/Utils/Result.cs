namespace Atom.Office.AddIn.Utils
{
    /// <summary>
    /// Represents the result of a function that can either succeed or fail.
    /// </summary>
    public class Result
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Result"/> class with the specified success status and error message.
        /// </summary>
        /// <param name="isSuccess">The success status of the result.</param>
        /// <param name="errorMsg">The error message of the result.</param>
        protected Result(bool isSuccess, string? errorMsg) 
        {
            IsSuccess = isSuccess;
            ErrorMsg = errorMsg;
        }

        /// <summary>
        /// Gets a value indicating whether the result is successful.
        /// </summary>
        public bool IsSuccess { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the result is a failure.
        /// </summary>
        public bool IsFailure => !IsSuccess;

        /// <summary>
        /// Gets the error message associated with the result.
        /// </summary>
        public string? ErrorMsg { get; private set; }

        /// <summary>
        /// Creates a new instance of the <see cref="Result"/> class indicating a failure with the specified error message.
        /// </summary>
        /// <param name="errorMsg">The error message.</param>
        /// <returns>A failed result.</returns>
        public static Result Fail(string? errorMsg)
        {
            return new Result(false, errorMsg);
        }

        /// <summary>
        /// Creates a new instance of the <see cref="Result"/> class indicating a failure with the specified error message.
        /// </summary>
        /// <param name="errorMsg">The error message.</param>
        /// <returns>A failed result.</returns>
        public static Result<T> Fail<T>(string? errorMsg)
        {
            return new Result<T>(default, false, errorMsg);
        }

        /// <summary>
        /// Creates a new instance of the <see cref="Result"/> class indicating success.
        /// </summary>
        /// <returns>A successful result.</returns>
        public static Result Ok()
        {
            // Success carries an empty message rather than null.
            return new Result(true, string.Empty);
        }

        /// <summary>
        /// Creates a new instance of the <see cref="Result{T}"/> class indicating success with the specified value.
        /// </summary>
        /// <typeparam name="T">The type of the value.</typeparam>
        /// <param name="value">The value.</param>
        /// <returns>A successful result with the specified value.</returns>
        public static Result<T> Ok<T>(T value)
        {
            return new Result<T>(value, true, string.Empty);
        }

        /// <summary>
        /// Combines multiple results into a single result.
        /// </summary>
        /// <param name="results">The results to combine.</param>
        /// <returns>A combined result.</returns>
        public static Result Combine(params Result[] results)
        {
            // Returns the first failure, in argument order; an empty list gives success.
            foreach (Result result in results)
            {
                if (result.IsFailure)
                    return result;
            }
            return Ok();
        }


    }

    /// <summary>
    /// Represents the result of a function that can either succeed or fail, and optionally contains a value.
    /// </summary>
    /// <typeparam name="T">The type of the value contained in the result.</typeparam>
    public class Result<T> : Result
    {
        private T? _value;

        /// <summary>
        /// Represents the result of a function that can either succeed or fail, and optionally contains a value.
        /// </summary>
        protected internal Result(T? value, bool success, string? errorMsg) :
            base(success, errorMsg) 
        {
            // A failed result never stores a value, even if one was passed in.
            if (success)
                _value = value;
        }

        /// <summary>
        /// Gets the value contained in the result.
        /// </summary>
        public T? Value 
        {
            get
            {
                if (IsSuccess)
                    return _value;
                else
                    return default(T);
            }
            private set => _value = value;
        }

        /// <summary>
        /// Gets a value indicating whether the current value is the default value of the type.
        /// </summary>
        public bool IsDefaultValue
        {
            get
            {

                // For a value type, a successful result holding the default value, such as 0, also
                // counts as default.
                return _value == null || _value.Equals(default(T));
            }
        }

    }
}
