/*
 * Defines the DoubleSecondToTime report function: the shared double-to-time base reads the value
 * as seconds, shows front zeros and milliseconds, and passes " - " as the zero text.
 */
namespace LorroRix.Client.Report.Formats {
    public class DoubleSecondToFormatedTimeFormatFunction : DoubleToFormatedTimeFormatFunctionBase {
        public const string FunctionName = "DoubleSecondToTime";

        public DoubleSecondToFormatedTimeFormatFunction() : base(FunctionName, " - ", false, true, false) {
        }

        public override string Description {
            get { return "DoubleSecondToTime(double arg0)" + System.Environment.NewLine + "Converts a double secondes value to time"; }
        }
    }
}
