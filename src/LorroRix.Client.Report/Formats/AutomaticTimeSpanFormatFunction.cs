/*
 * Defines the ToAutomaticTime report function, which formats a TimeSpan operand through the shared
 * time span base. It hides front zeros, keeps milliseconds and passes " - " as the zero text.
 */
namespace LorroRix.Client.Report.Formats {
    public class AutomaticTimeSpanFormatFunction : TimeSpanFormatFunctionBase {
        public const string FunctionName = "ToAutomaticTime";

        public AutomaticTimeSpanFormatFunction() : base(FunctionName, true, " - ", false) {
        }

        public override string Description {
            get { return "ToAutomaticTime(timespan arg0)" + System.Environment.NewLine + "Converts an arg0 value to automatic time span format"; }
        }
    }
}
