/*
 * Report expression function GetCustomFieldValue, which looks up one custom value by id. Evaluate
 * needs exactly two operands: a list of id/custom-value pairs and an int id. It turns the list
 * into a dictionary keyed by id and returns the matching entry's Value, or null when an operand
 * doesn't fit or the id is absent.
 */
namespace LorroRix.Client.Report.Formats {

    using DevExpress.XtraReports.Expressions;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    public class CustomValueReaderFormatFunction : ReportCustomFunctionOperatorBase {
        public const string FunctionName = "GetCustomFieldValue";

        public CustomValueReaderFormatFunction() {
        }
        public override string Name {
            get { return FunctionName; }
        }
        public override string FunctionCategory {
            get { return "LorroRix Custom values"; }
        }
        public override string Description {
            get { return "GetCustomFieldValue(object arg0)" + System.Environment.NewLine + "Get from an arg0 the custom value to display"; }
        }
        public override int MaxOperandCount {
            get { return 2; }
        }
        public override int MinOperandCount {
            get { return 2; }
        }
        public override bool IsValidOperandCount(int count) {
            return count == 2;
        }
        public override bool IsValidOperandType(int operandIndex, int operandCount, Type type) {
            return true;
        }

        public override object Evaluate(params object[] operands) {
            
            if (operands[0] is IList customValuesCollection && operands[1] != null) {
                // Only a boxed int matches here, so a long or double id falls through to null even
                // though the dictionary keys are long.
                if (operands[1] is int customValueId) {
                    // Every element must be a KeyValuePair<long, ICustomValue>, or Cast throws
                    // during enumeration, and a repeated key makes ToDictionary throw. Example:
                    // pairs (7, a) and (9, b) with id 9 return b.Value.
                    var customValues = customValuesCollection.Cast<KeyValuePair<long, Atom.Mvp.Wpf.Controls.DataGrid.ICustomValue>>()?.ToDictionary(x => x.Key, x => x.Value);
                    if (customValues.TryGetValue(customValueId, out var customValue)) {
                        return customValue.Value;
                    }
                }
            }
            return null;
        }
        public override Type ResultType(params Type[] operands) {
            return typeof(string);
        }
    }
}
