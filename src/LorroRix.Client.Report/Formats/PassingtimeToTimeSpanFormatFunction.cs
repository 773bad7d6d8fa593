/*
 * Defines the PassingtimeToTime report function. It adds a millisecond count to AtomConverter's
 * epoch start and prints the resulting clock time as hours, minutes, seconds and milliseconds.
 */
namespace LorroRix.Client.Report.Formats {
    using Atom.Core;
    using DevExpress.XtraReports.Expressions;
    using System;

    public class PassingtimeToTimeSpanFormatFunction : ReportCustomFunctionOperatorBase {
        public const string FunctionName = "PassingtimeToTime";

        public PassingtimeToTimeSpanFormatFunction() {
        }
        public override string Name {
            get { return FunctionName; }
        }
        public override string FunctionCategory {
            get { return "Time"; }
        }
        public override string Description {
            get { return "Converts an double ms passingtime value to time format"; }
        }
        public override int MaxOperandCount {
            get { return 1; }
        }
        public override int MinOperandCount {
            get { return 1; }
        }
        public override bool IsValidOperandCount(int count) {
            return count == 1;
        }
        public override bool IsValidOperandType(int operandIndex, int operandCount, Type type) {
            return true;
        }
        public override object Evaluate(params object[] operands) {
            // A null operand stays null; any other numeric operand is converted to long.
            long? ms = operands[0] == null ? (long?)null : Convert.ToInt64(operands[0]);
            if (ms.HasValue) {
                var ms2 = ms.Value;
                var date = AtomConverter.EpochDateTimeStart;
                // Values at or above this limit are not added, so they print the epoch start's own
                // time; negative values pass the check and move the time backwards.
                if (ms2 < 250000000000000) {
                    date = date.AddMilliseconds(ms2);
                }
                // Only the time of day is printed, so whole days drop out: 90,000,000 ms (25
                // hours) shows one hour past the epoch start's time. The escaped separators keep
                // the colons and dot the same in every culture.
                return date.ToString(@"HH\:mm\:ss\.fff");
            }
            return operands[0];
        }
        public override Type ResultType(params Type[] operands) {
            return typeof(string);
        }
    }
}
