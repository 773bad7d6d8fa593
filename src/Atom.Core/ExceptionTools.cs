namespace Atom.Core
{
    public static class ExceptionTools
    {
        /// <summary>
        /// The message of the exception followed by those of its inner exceptions.
        /// </summary>
        public static string GetAllExceptionMessages(this Exception ex)
        {
            var messages = new List<string>();
            for (Exception e = ex; e != null; e = e.InnerException)
                messages.Add(e.Message);
            return string.Join(" --> ", messages);
        }
    }
}
