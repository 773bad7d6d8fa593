/*
 * Wraps a CalculationResult with two flags; IsRestartAllResult can be set by a constructor, while
 * IsOverallResult is only ever set through its property.
 */
namespace LorroRix.Client.ObjectData.Calculation
{
    public class CalculationResultArgs
    {
        public CalculationResultArgs(CalculationResult res)
        {
            this.Result = res;
        }
        public CalculationResultArgs(CalculationResult res, bool isRestartAllResult)
        {
            this.Result = res;
            this.IsRestartAllResult = isRestartAllResult;
        }

        public CalculationResult Result { get; set; }

        public bool IsRestartAllResult { get; set; }

        public bool IsOverallResult { get; set; }
    }  
}
