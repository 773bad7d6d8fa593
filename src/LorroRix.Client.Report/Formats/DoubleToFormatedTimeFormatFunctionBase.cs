/*
 * Shared base for report functions that turn a numeric operand into time text. Derived classes set
 * the function name, zero text, front-zero hiding, seconds-or-milliseconds input and millisecond
 * hiding through the protected constructor. Evaluate reads these settings and lets optional extra
 * operands override the zero text and millisecond setting for one call. It then hands everything
 * to the DoubleToFormatedTimespan extension.
 */
namespace LorroRix.Client.Report.Formats {
    using Atom.Core;
    using DevExpress.XtraReports.Expressions;
    using System;

    public class DoubleToFormatedTimeFormatFunctionBase : ReportCustomFunctionOperatorBase {
        protected DoubleToFormatedTimeFormatFunctionBase(string functionName, string timespanZeroDisplayFormat, bool hideFrontZero, bool isValueInSeconds, bool hideMilliseconds) {
            Name = functionName;
            HideFrontZero = hideFrontZero;
            TimespanZeroDisplayFormat = timespanZeroDisplayFormat;
            HideMilliseconds = hideMilliseconds;
            IsValueInSeconds = isValueInSeconds;
        }

        public bool HideFrontZero { get; }
        public bool IsValueInSeconds{ get; }
        public bool HideMilliseconds { get; }
        public override string Name { get; }
        public override string FunctionCategory {
            get { return "Time"; }
        }
        public override string Description {
            get { return "Converts an double value to time format"; }
        }
        public override int MaxOperandCount {
            get { return 1; }
        }
        public override int MinOperandCount {
            get { return 1; }
        }
        /// <summary>
        /// The constructor replaces this initializer with whatever text it is given.
        /// </summary>
        public string TimespanZeroDisplayFormat { get; } = " - ";

        /// <summary>
        /// Only one operand counts as valid here, yet Evaluate still reads a second and a third
        /// operand when the array holds them.
        /// </summary>
        public override bool IsValidOperandCount(int count) {
            return count == 1;
        }
        public override bool IsValidOperandType(int operandIndex, int operandCount, Type type) {
            return true;
        }

        public override object Evaluate(params object[] operands) {
            string zeroDisplayFormat = TimespanZeroDisplayFormat;
            bool hideMilliseconds = HideMilliseconds;
            if (operands is not null) {
                if (operands.Length > 1) {
                    // A non-empty string in the second operand replaces the zero text for this
                    // call only; null, empty or non-string values keep the configured text.
                    if (operands[1] is string zeroDisplayFormatOther) {
                        if (!string.IsNullOrEmpty(zeroDisplayFormatOther)) zeroDisplayFormat = zeroDisplayFormatOther;
                    }
                }
                if (operands.Length > 2) {
                    if (operands[2] is string hideMillisecondsOther) {
                        // nameof yields "hideMilliseconds", so only that word, in any case, hides
                        // milliseconds. Any other non-empty string, such as "no", shows them even
                        // when the class default hides them.
                        if (!string.IsNullOrEmpty(hideMillisecondsOther)) hideMilliseconds = hideMillisecondsOther.Equals(nameof(hideMilliseconds), StringComparison.InvariantCultureIgnoreCase);
                    }
                }
            }
            // The per-call overrides live in locals, so the shared properties are the same on the
            // next evaluation.
            return operands[0].DoubleToFormatedTimespan(IsValueInSeconds, HideFrontZero, zeroDisplayFormat, hideMilliseconds);;
        }
        public override Type ResultType(params Type[] operands) {
            return typeof(string);
        }
    }
}
