/*
 * Holds the shared setup for calculation engines over a generic data source. This covers the
 * model, a notification flag, a result callback, a context, a race-time filter flag, and three
 * bloc lists grouped as pre-process, process and post-process. The internal fluent setters return
 * the same instance so a factory can chain them. The bloc lists keep the order of the Add calls.
 * Subclasses supply StartCalculation and Calculate, which receives a data sequence and the blocs
 * to run over it.
 */
namespace LorroRix.Client.ModelMetier.CalculationEngine
{
    using Atom.Core;
    using LorroRix.Client.ModelMetier.CalculationEngine.CalculationBlocs;
    using LorroRix.Client.ObjectData.Calculation;
    using LorroRix.ObjectData.Calculation;
    using System;
    using System.Collections.Generic;

    public abstract class CalculationEngineBase<DataSource> : ICalculationEngine
    {
        protected LorroRixClientModel _mdl;
        protected bool _sendNotification;
        /// <summary>
        /// This stays null unless SetResultCallback is called.
        /// </summary>
        protected Action<LorroRixClientModel, CalculationResult> _setResult;
        protected CalculationContext _ctx;

        protected List<CalculationBlocBase> _preProcessCalculationBlocs;
        protected List<CalculationBlocBase> _processCalculationBlocs;
        protected List<CalculationBlocBase> _postProcessCalculationBlocs;

        /// <summary>
        /// This stays true unless SetUseRaceTimeFilter(false) is called, so engines built without
        /// that call keep the filter on.
        /// </summary>
        protected bool _useRaceTimeFilter = true;

        public CalculationEngineBase(LorroRixClientModel model)
        {
            _mdl = model;
            _preProcessCalculationBlocs = new List<CalculationBlocBase>();
            _processCalculationBlocs = new List<CalculationBlocBase>();
            _postProcessCalculationBlocs = new List<CalculationBlocBase>();
        }

        public abstract void StartCalculation();

        protected abstract void Calculate(IEnumerable<DataSource> laps, IEnumerable<CalculationBlocBase> calBlocs);

        #region Fluent Methods

        internal CalculationEngineBase<DataSource> SetUseRaceTimeFilter(bool value)
        {
            _useRaceTimeFilter = value;
            return this;
        }

        internal CalculationEngineBase<DataSource> SetSendNotification(bool value)
        {
            _sendNotification = value;
            return this;
        }

        internal CalculationEngineBase<DataSource> AddPreProcessBloc(CalculationBlocBase cb)
        {
            // A null bloc is dropped without error, so a chain can pass a possibly null bloc
            // without a guard; the same holds for the other two Add methods.
            if (cb != null) _preProcessCalculationBlocs.Add(cb);
            return this;
        }

        internal CalculationEngineBase<DataSource> AddProcessBloc(CalculationBlocBase cb)
        {
            if (cb != null) _processCalculationBlocs.Add(cb);
            return this;
        }

        internal CalculationEngineBase<DataSource> AddPostProcessBloc(CalculationBlocBase cb)
        {
            if (cb != null) _postProcessCalculationBlocs.Add(cb);
            return this;
        }

        internal CalculationEngineBase<DataSource> SetResultCallback(Action<LorroRixClientModel, CalculationResult> value)
        { 
            _setResult = value;
            return this;
        }

        #endregion
    }
}
