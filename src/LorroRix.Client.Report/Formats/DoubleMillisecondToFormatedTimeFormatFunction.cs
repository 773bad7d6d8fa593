/*
 * Defines the DoubleMsToTime report function: the shared double-to-time base reads the value as
 * milliseconds, shows front zeros and milliseconds, and passes " - " as the zero text.
 */
namespace LorroRix.Client.Report.Formats {
    public class DoubleMillisecondToFormatedTimeFormatFunction : DoubleToFormatedTimeFormatFunctionBase {
        public const string FunctionName = "DoubleMsToTime";

        public DoubleMillisecondToFormatedTimeFormatFunction() : base(FunctionName, " - ", false, false, false) {
        }

        public override string Description {
            get { return "DoubleMsToTime(double arg0)" + System.Environment.NewLine + "Converts a double milliseconds value to time"; }
        }
    }
}
