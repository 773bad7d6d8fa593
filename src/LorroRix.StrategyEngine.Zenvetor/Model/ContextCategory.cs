/*
 * Builds one context per race category, pairing a parameter set made from the category name and
 * the car contexts with an empty variables holder. CreateCatsContext is the entry point: the
 * constructor already fills both parts, and the two Generate methods then replace them with new
 * instances built from the same inputs.
 */
using System.Collections.Generic;
using LorroRix.StrategyEngine.ISe;

namespace LorroRix.StrategyEngine.Zenvetor.Model
{
    internal class ContextCategory
    {
        /// <summary>
        /// Both properties are set here, so a context built directly, outside CreateCatsContext, is
        /// already usable.
        /// </summary>
        public ContextCategory(string cat, IEnumerable<ContextCar> carsCtx)
        {
            Param = new ParametersCategory(cat, carsCtx);
            Var = new VariablesCategory();
        }

        public VariablesCategory Var { get; private set; }

        public ParametersCategory Param { get; private set; }

        /// <summary>
        /// Returns contexts in the same order as the names; repeated names give separate contexts,
        /// and an empty list gives an empty result.
        /// </summary>
        public static List<ContextCategory> CreateCatsContext(List<string> cats,
            IEnumerable<ContextCar> carsCtx)
        {
            var catCtx = new List<ContextCategory>();

            foreach (var cat in cats)
            {
                // Null names are skipped rather than passed on to ParametersCategory.
                if (cat is null) continue;
                var oneCatCtx = new ContextCategory(cat, carsCtx);
                oneCatCtx.GenerateParameters(cat, carsCtx);
                oneCatCtx.GenerateVariables();
                catCtx.Add(oneCatCtx);
            }

            return catCtx;
        }

        private void GenerateParameters(string cat, IEnumerable<ContextCar> carsCtx)
        {
            this.Param = new ParametersCategory(cat, carsCtx);
        }

        private void GenerateVariables()
        {
            this.Var = new VariablesCategory();
        }

    }
}
