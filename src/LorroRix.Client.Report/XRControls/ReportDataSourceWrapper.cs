namespace LorroRix.Client.Report.XRControls
{
    using Atom.Core;
    using LorroRix.Client.Report.Formats;
    using System.Collections;
    using System.Reflection;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Describes the rows of a grid for a report: their item type, and the report function that
    /// shows a field the way the grid does.
    /// </summary>
    public class ReportDataSourceWrapper {
        private static readonly Regex _singleFieldRegEx = new Regex(@"^\[([A-Za-z_][A-Za-z0-9_]*)\]$");

        /// <summary>
        /// The item type comes from the list's IEnumerable&lt;T&gt;, else from its first item, else
        /// it is object.
        /// </summary>
        public ReportDataSourceWrapper(IEnumerable items) {
            DataSourceType = items?.GetType().GetInterfaces().Prepend(items.GetType())
                .FirstOrDefault(t => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IEnumerable<>))?.GetGenericArguments()[0]
                ?? items?.Cast<object>().FirstOrDefault(x => x != null)?.GetType()
                ?? typeof(object);
        }

        public Type DataSourceType { get; }

        /// <summary>
        /// Wraps an expression that is one field, such as "[Laptime]", in the function for that
        /// field: time spans as automatic time, passing times (epoch ms) as time of day. Any other
        /// expression or field fails and is left to the caller.
        /// </summary>
        public Result<string> ApplyReportFormat(string expression) {
            Match match = _singleFieldRegEx.Match(expression ?? string.Empty);
            PropertyInfo property = match.Success ? DataSourceType.GetProperty(match.Groups[1].Value) : null;
            FormatFunctionItem format = property != null ? GetFormatFunction(property) : null;
            if (format == null) {
                return Result.Fail<string>($"No report format for {expression}.");
            }
            return Result.Ok($"{format.FunctionName}({string.Join(", ", (format.Parameters ?? []).Prepend(expression))})");
        }

        private static FormatFunctionItem GetFormatFunction(PropertyInfo property) {
            Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            if (type == typeof(TimeSpan)) {
                return new FormatFunctionItem(AutomaticTimeSpanFormatFunction.FunctionName);
            }
            if (type == typeof(long) && property.Name.Contains("Passingtime", StringComparison.OrdinalIgnoreCase)) {
                return new FormatFunctionItem(PassingtimeToTimeSpanFormatFunction.FunctionName);
            }
            return null;
        }
    }
}
