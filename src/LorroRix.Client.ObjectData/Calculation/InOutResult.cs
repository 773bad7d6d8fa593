/*
 * Keeps the last pit in and pit out records, plus four dictionaries of double times keyed by lap
 * number. Every setter throws once the base reports read-only, and otherwise stores the value and
 * calls OnPropertyChanged. Clone builds a new instance, copies each non-null dictionary into a new
 * one, and carries the two InOutTime references over as they are.
 */
using System.Collections.Generic;
using LorroRix.ObjectData;
using Atom.Mvp;

namespace LorroRix.Client.ObjectData.Calculation
{
	/// <summary>
	/// In out result class. Contains last in and out recorded.
	/// </summary>
    public class InOutResult : ReadOnlyViewModelBase
    {
        #region Ctor

        /// <summary>
        /// Unlike InterTimeResult and LoopTimeResult, this constructor does not set
        /// _usePropertyChanged, so the base class's default applies.
        /// </summary>
        public InOutResult() { }

        #endregion

        #region Properties

		/// <summary>
		/// Last pit in recorded
		/// </summary>
        public InOutTime LastIn
        {
            get { return _lastIn; }
            set
            {
                if (IsReadOnly)
                    throw GetNoEditableException();

                _lastIn = value;

                OnPropertyChanged("LastIn");
            }
        }

		/// <summary>
		/// Last pit out recorded.
		/// </summary>
        public InOutTime LastOut
        {
            get { return _lastOut; }
            set
            {
                if (IsReadOnly)
                    throw GetNoEditableException();

                _lastOut = value;

                OnPropertyChanged("LastOut");
            }
        }

		/// <summary>
		/// Each dictionary setter keeps the caller's instance itself, so later edits made by the
		/// caller show through here without any notification.
		/// </summary>
		public Dictionary<int, double> LastInterToInTimeByLap
		{
			get { return _lastInterToInTimeByLap; }
			set
			{
				if (IsReadOnly)
					throw GetNoEditableException();

				_lastInterToInTimeByLap = value;

				OnPropertyChanged("LastInterToInTimeByLap");
			}
		}

		public Dictionary<int, double> LastLoopToInTimeByLap
		{
			get { return _lastLoopToInTimeByLap; }
			set
			{
				if (IsReadOnly)
					throw GetNoEditableException();

				_lastLoopToInTimeByLap = value;

				OnPropertyChanged("LastLoopToInTimeByLap");
			}
		}

		public Dictionary<int, double> OutToFirstInterTimeByLap
		{
			get { return _outToFirstInterTimeByLap; }
			set
			{
				if (IsReadOnly)
					throw GetNoEditableException();

				_outToFirstInterTimeByLap = value;

				OnPropertyChanged("OutToFirstInterTimeByLap");
			}
		}

		public Dictionary<int, double> OutToFirstLoopTimeByLap
		{
			get { return _outToFirstLoopTimeByLap; }
			set
			{
				if (IsReadOnly)
					throw GetNoEditableException();

				_outToFirstLoopTimeByLap = value;

				OnPropertyChanged("OutToFirstLoopTimeByLap");
			}
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Clone object method.
		/// </summary>
		public override object Clone()
        {
			// The initializer writes fields directly, bypassing the setters and their read-only
			// check; _lastIn and _lastOut are assigned without calling Clone on them.
			InOutResult result = new InOutResult()
			{
                _lastIn = _lastIn,
                _lastOut = _lastOut
			};

			// Keys and values are ints and doubles, so a new Dictionary fully separates the
			// clone's map from this one; a null dictionary stays null in the clone.
			if (_lastInterToInTimeByLap != null)
                result._lastInterToInTimeByLap = new Dictionary<int, double>(_lastInterToInTimeByLap);

			if (_lastLoopToInTimeByLap != null)
				result._lastLoopToInTimeByLap = new Dictionary<int, double>(_lastLoopToInTimeByLap);

			if (_outToFirstInterTimeByLap != null)
				result._outToFirstInterTimeByLap = new Dictionary<int, double>(_outToFirstInterTimeByLap);

			if (_outToFirstLoopTimeByLap != null)
				result._outToFirstLoopTimeByLap = new Dictionary<int, double>(_outToFirstLoopTimeByLap);

			return result;
        }
        #endregion
        #region Private Fields

        private InOutTime _lastIn;
        private InOutTime _lastOut;
		private Dictionary<int, double> _lastInterToInTimeByLap;
		private Dictionary<int, double> _lastLoopToInTimeByLap;
		private Dictionary<int, double> _outToFirstInterTimeByLap;
		private Dictionary<int, double> _outToFirstLoopTimeByLap;

		#endregion
	}
}
