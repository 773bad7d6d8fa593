/*
 * Plain holder that pairs a format function name with an optional sequence of parameter strings.
 * The name is fixed at construction, and Parameters stays null unless it is given or set later.
 */
namespace LorroRix.Client.Report.Formats {
    using System.Collections.Generic;

    public class FormatFunctionItem {
        public FormatFunctionItem(string functionName) {
            FunctionName = functionName;
        }
        public FormatFunctionItem(string functionName, IEnumerable<string> parameters) : this(functionName) {
            Parameters = parameters;
        }

        public string FunctionName { get; private set; }
        public IEnumerable<string> Parameters { get; set; }
    }
}
