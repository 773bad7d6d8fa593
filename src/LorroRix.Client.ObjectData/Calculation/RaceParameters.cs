/*
 * Holds six race calculation inputs, each wrapped in a RaceParametersValue that pairs the value
 * with a ParameterSource saying where it came from. Instances come from three places. The public
 * constructor takes its sources from a RaceParametersSource. CreateDefaultInstace and Clone fill
 * every value through the private constructor. CopyValueFrom overwrites the existing value objects
 * in place rather than replacing them, and NotifyPropertychanged asks each of them to raise its
 * own change notifications.
 */
using System;
using Atom.Mvp.Wpf;
using LorroRix.Client.StaticData;

namespace LorroRix.Client.ObjectData.Calculation
{
    public class RaceParameters : ViewModelBase
    {
        #region Constructors

        /// <summary>
        /// Each raw value is paired with the matching source from parametersSource, which must not
        /// be null because its properties are read without a check. Note that pitStopTime comes
        /// before lastPitStopTime in the parameter list.
        /// </summary>
        public RaceParameters(Double laptimeRef, Int32 lapStint, Double pitStopTime
                            , Double lastPitStopTime, Int32 stintDuration
                            , Boolean endRaceMode, RaceParametersSource parametersSource)
        {
            LaptimeRef = new RaceParametersValue<double>(laptimeRef, parametersSource.LaptimeRefSource);
            LapStint = new RaceParametersValue<int>(lapStint, parametersSource.LapStintSource);
            LastPitStopTime = new RaceParametersValue<double>(lastPitStopTime, parametersSource.LastPitStopTimeSource);
            PitStopTime = new RaceParametersValue<double>(pitStopTime, parametersSource.PitStopTimeSource);
            // EndRaceMode has no entry in RaceParametersSource, so its source is always Car
            // here, whatever the caller passes.
            EndRaceMode = new RaceParametersValue<bool>(endRaceMode, ParameterSource.Car);
            StintDuration = new RaceParametersValue<int>(stintDuration, parametersSource.StintDurationSource);
        }

        
        /// <summary>
        /// Leaves all six properties null. Only the object initializers in CreateDefaultInstace and
        /// Clone call it, and both assign every property, which the unchecked calls in
        /// CopyValueFrom rely on.
        /// </summary>
        private RaceParameters()
        {
            
        }

        #endregion Constructors

        #region Properties

        public RaceParametersValue<double> LaptimeRef { get; private set; }

        public RaceParametersValue<int> LapStint { get; private set; }

        public RaceParametersValue<double> PitStopTime { get; private set; }

        public RaceParametersValue<double> LastPitStopTime { get; private set; }

        public RaceParametersValue<int> StintDuration { get; private set; }

        public RaceParametersValue<bool> EndRaceMode { get; private set; }
        
        #endregion

        #region Methods

        /// <summary>
        /// Produces a placeholder whose values are all zero or false and marked NotDefined, usable
        /// before any real parameters are known.
        /// </summary>
        public static RaceParameters CreateDefaultInstace()
        {
            return new RaceParameters
                {
                   EndRaceMode = new RaceParametersValue<bool>(false, ParameterSource.NotDefined),
                   LapStint = new RaceParametersValue<int>(0, ParameterSource.NotDefined),
                   LaptimeRef = new RaceParametersValue<double>(0, ParameterSource.NotDefined),
                   LastPitStopTime = new RaceParametersValue<double>(0, ParameterSource.NotDefined),
                   PitStopTime = new RaceParametersValue<double>(0, ParameterSource.NotDefined),
                   StintDuration = new RaceParametersValue<int>(0, ParameterSource.NotDefined)
                };

        }


        /// <summary>
        /// The null-conditional calls let this run even if a value slot was never filled.
        /// </summary>
        public void NotifyPropertychanged()
        {
            LaptimeRef?.NotifyPropertychanged();
            LapStint?.NotifyPropertychanged();
            LastPitStopTime?.NotifyPropertychanged();
            PitStopTime?.NotifyPropertychanged();
            EndRaceMode?.NotifyPropertychanged();
            StintDuration?.NotifyPropertychanged();
        }


        /// <summary>
        /// Copies into the value objects this instance already holds, so anything bound to those
        /// objects keeps the same references. A null rp leaves everything unchanged. A null slot in
        /// rp resets the matching slot here to zero or false with NotDefined rather than keeping
        /// the old value.
        /// </summary>
        public void CopyValueFrom(RaceParameters rp)
        {
            if (rp == null) return;
            
            EndRaceMode.CopyValueFrom(rp.EndRaceMode ?? new RaceParametersValue<bool>(false, ParameterSource.NotDefined));
            LapStint.CopyValueFrom(rp.LapStint ?? new RaceParametersValue<int>(0, ParameterSource.NotDefined));
            LaptimeRef.CopyValueFrom(rp.LaptimeRef ?? new RaceParametersValue<double>(0, ParameterSource.NotDefined));
            LastPitStopTime.CopyValueFrom(rp.LastPitStopTime ?? new RaceParametersValue<double>(0, ParameterSource.NotDefined));
            PitStopTime.CopyValueFrom(rp.PitStopTime ?? new RaceParametersValue<double>(0, ParameterSource.NotDefined));
            StintDuration.CopyValueFrom(rp.StintDuration ?? new RaceParametersValue<int>(0, ParameterSource.NotDefined));
        }

        
        /// <summary>
        /// Fills the new instance with whatever each value's Clone returns. A null slot becomes the
        /// zero or false NotDefined default, so the copy always has every slot filled.
        /// </summary>
        public RaceParameters Clone()
        {
            return new RaceParameters
                {
                   EndRaceMode = EndRaceMode?.Clone() ?? new RaceParametersValue<bool>(false, ParameterSource.NotDefined),
                   LapStint = LapStint?.Clone() ?? new RaceParametersValue<int>(0, ParameterSource.NotDefined),
                   LaptimeRef = LaptimeRef?.Clone() ?? new RaceParametersValue<double>(0, ParameterSource.NotDefined),
                   LastPitStopTime = LastPitStopTime?.Clone() ?? new RaceParametersValue<double>(0, ParameterSource.NotDefined),
                   PitStopTime = PitStopTime?.Clone() ?? new RaceParametersValue<double>(0, ParameterSource.NotDefined),
                   StintDuration = StintDuration?.Clone() ?? new RaceParametersValue<int>(0, ParameterSource.NotDefined)
                };
        }


        #endregion Methods
    }

    /// <summary>
    /// Carries the five per-value sources that the RaceParameters constructor reads; there is none
    /// for EndRaceMode.
    /// </summary>
    public class RaceParametersSource
    {
        #region Constructors

        /// <summary>
        /// Leaves every source at the ParameterSource enum's zero value; the public setters let
        /// callers assign them afterwards.
        /// </summary>
        public RaceParametersSource() { }

        public RaceParametersSource(ParameterSource laptimeRefSource, ParameterSource lapStintSource
                                  , ParameterSource pitStopTimeSource, ParameterSource lastPitStopTimeSource
                                  ,ParameterSource stintDurationSource)
        {
            LaptimeRefSource = laptimeRefSource;
            LapStintSource = lapStintSource;
            PitStopTimeSource = pitStopTimeSource;
            LastPitStopTimeSource = lastPitStopTimeSource;
            StintDurationSource = stintDurationSource;
        }

        #endregion Constructors

        #region Properties

        public ParameterSource LaptimeRefSource { get; set; }

        public ParameterSource LapStintSource { get; set; }

        public ParameterSource PitStopTimeSource { get; set; }

        public ParameterSource LastPitStopTimeSource { get; set; }

        public ParameterSource StintDurationSource { get; set; }

        #endregion Properties
    }
}
