using System;
using System.Linq;

namespace LorroRix.StrategyEngine.Zenvetor
{
    internal class ContextGlobal
    {
        
        public ContextGlobal()
        {
            Param = new ParametersGlobal();
            Var = new VariablesGlobal();
        }


        public VariablesGlobal Var { get; private set; }
        public ParametersGlobal Param { get; private set; }

        /// <summary>
        /// Return the curreent race duration (could be dynamic because session leader passes the theorical winner chequered flag during the last lap)
        /// </summary>
        public double RaceDuration {
            get
            {
                return Math.Max(Param.RaceDuration, Var.WinnerEndRacetime);
            }
        }

    }

}
