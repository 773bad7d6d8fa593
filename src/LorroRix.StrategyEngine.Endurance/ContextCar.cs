/*
 * Wraps each car with its parameters, computed variables and a table of extended lap entries keyed
 * by lap number. CreateCarsContext builds the contexts, and SetLap fills the table, creating an
 * entry the first time a lap number appears.
 */
using LorroRix.StrategyEngine.ISe.Model;

namespace LorroRix.StrategyEngine.Endurance
{
	internal class ContextCar
	{
		#region PUBLIC PROPERTIES

		public ISeCar CarObj { get; private set; }
		public VariablesCar Var { get; private set; }
		public ParametersCar Param { get; private set; }
		public Dictionary<int, LapEx> ExtendedLapsInfo { get; private set; }

		#endregion

		#region CTOR

		public ContextCar(ISeCar c)
		{
			CarObj = c;
			ExtendedLapsInfo = [];
		}

		#endregion

		#region STATIC METHODS

		public static List<ContextCar> CreateCarsContext(IEnumerable<ISeCar> cars, ContextGlobal globalCtx)
		{
			List<ContextCar> ctxs = [];
			foreach (ISeCar car in cars)
			{
				// Null cars are skipped, so the result can be shorter than the input.
				if (car != null)
				{
					ContextCar ctx = new(car);
					// Param is already set when the Var constructor receives this context.
					ctx.GenerateParameters(globalCtx);
					ctx.GenerateVariables(globalCtx);
					ctxs.Add(ctx);
				}
			}

			return ctxs;
		}

		#endregion

		#region PUBLIC METHODS

		private void GenerateParameters(ContextGlobal globalCtx)
		{
			Param = new(this, globalCtx);
		}

		private void GenerateVariables(ContextGlobal globalCtx)
		{
			Var = new(this, globalCtx);
		}

		public void SetLap(ISeLap l)
		{
			int lapNum = l.LapNumber;
			// Laps numbered 0 or less are ignored; a later lap with the same number replaces the
			// stored base lap.
			if (lapNum > 0)
			{
				LapEx le = GetLapEx(lapNum);
				le.SetBaseLap(l);
			}
		}

		private LapEx GetLapEx(int lapNum)
		{
			LapEx? le = null;

			if (ExtendedLapsInfo.TryGetValue(lapNum, out le) == false)
			{
				le = new LapEx(lapNum, this);
				ExtendedLapsInfo.Add(le.LapNumber, le);
			}

			return le;
		}

		#endregion
	}

	internal class LapEx
	{
		#region PROPERTIES

		public int LapNumber { get; private set; }
		public ISeLap? LapBase { get; private set; }
		public bool IsExist { get { return (LapBase != null); } }
		/// <summary>
		/// Set only by SetAsExtrapolated and never cleared here; it is independent of IsExist.
		/// </summary>
		public bool IsExtrapolated { get; private set; }

		#endregion

		#region CTOR


		public LapEx(int lapNumber, ContextCar parent)
		{
			LapNumber = lapNumber;
		}

		#endregion

		#region PUBLIC METHODS

		public void SetBaseLap(ISeLap l)
		{
			LapBase = l;
		}

		public void SetAsExtrapolated()
		{
			IsExtrapolated = true;
		}

		#endregion
	}
}
