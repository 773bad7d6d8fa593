/*
 * Shared base for report functions that format a single TimeSpan operand. The protected
 * constructor fixes the name, front-zero hiding, zero text and millisecond setting. Evaluate
 * passes these settings and the operand to AtomConverter.TimeSpanToString.
 */
namespace LorroRix.Client.Report.Formats {
    using Atom.Core;
    using DevExpress.XtraReports.Expressions;
    using System;

    public class TimeSpanFormatFunctionBase : ReportCustomFunctionOperatorBase {
        private bool _hideFrontZero;
        private bool _hideMilliseconds;
        /// <summary>
        /// The constructor replaces this initializer with its argument.
        /// </summary>
        private string _timespanZeroDisplayFormat = " - ";

        protected TimeSpanFormatFunctionBase(string functionName, bool hideFrontZero, string timespanZeroDisplayFormat, bool hideMilliseconds) {
            Name = functionName;
            _hideFrontZero = hideFrontZero;
            _timespanZeroDisplayFormat = timespanZeroDisplayFormat;
            _hideMilliseconds = hideMilliseconds;
        }

        public override string Name { get; }
        public override string FunctionCategory {
            get { return "Time"; }
        }
        /// <summary>
        /// Every derived function shows this text unless it overrides Description, as
        /// ToAutomaticTime does.
        /// </summary>
        public override string Description {
            get { return "ToAutomaticTimeSpan(object arg0)" + System.Environment.NewLine + "Converts an arg0 value to automatic time span format"; }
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
            // The cast accepts null or a boxed TimeSpan; any other operand type, such as a double,
            // throws InvalidCastException.
            return AtomConverter.TimeSpanToString((TimeSpan?)operands[0], _hideFrontZero, _timespanZeroDisplayFormat, _hideMilliseconds);
        }
        public override Type ResultType(params Type[] operands) {
            return typeof(string);
        }
    }
}
