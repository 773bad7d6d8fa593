/*
 * Holds race-wide parameters and variables, both created empty in the constructor, and reports
 * RaceDuration as the later of the planned duration and the winner's end racetime.
 */
namespace LorroRix.StrategyEngine.Endurance
{

	internal class ContextGlobal
	{
		#region PROPERTIES

		public VariablesGlobal Var { get; private set; }
		public ParametersGlobal Param { get; private set; }
		public double RaceDuration { get { return Math.Max(Param.RaceDuration, Var.WinnerEndRacetime); } }

		#endregion

		#region CTOR

		public ContextGlobal()
		{
			Param = new ParametersGlobal();
			Var = new VariablesGlobal();
		}

		#endregion
		
	}
}
