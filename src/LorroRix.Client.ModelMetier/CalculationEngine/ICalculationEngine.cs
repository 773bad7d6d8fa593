namespace LorroRix.Client.ModelMetier.CalculationEngine
{
    /// <summary>
    /// StartCalculation returns nothing, so a failure to start can only surface as an exception.
    /// </summary>
    public interface ICalculationEngine
    {
        /// <summary>
        /// Start the real time calculation
        /// </summary>
        void StartCalculation();
    }
}
