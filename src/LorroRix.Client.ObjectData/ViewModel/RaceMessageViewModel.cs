/*
 * Carries one race message for display: its text, when it arrived, its race time, a set of
 * flag-state booleans and two team-relation booleans. Each property is a plain backing field. Its
 * setter compares the new value with the current one and raises PropertyChanged under the
 * property's own name only when they differ. No property is computed from another, so each setter
 * notifies only itself.
 */
using System;
using Atom.Mvp.Wpf;
using System.ComponentModel.DataAnnotations;

namespace LorroRix.Client.ObjectData.ViewModel
{
    /// <summary>
    /// Derives from the WPF ViewModelBase, which supplies OnPropertyChanged; the class adds no
    /// methods of its own.
    /// </summary>
    public class RaceMessageViewModel : ViewModelBase
    {
        #region Private Fields

        /// <summary>
        /// All fields start at their defaults: zero ids, a null message and null times, and every
        /// flag false.
        /// </summary>
        private long _id;
        private long _sessionId;
        private string _message;
        /// <summary>
        /// These are nullable so a message with no known time or race time can still be shown; the
        /// setter comparisons are lifted, so null to null raises nothing and null to a value raises
        /// a change.
        /// </summary>
        private DateTime? _passingTime;
        private TimeSpan? _raceTime;
        private bool _isGreen;
        private bool _isYellow;
        private bool _isRed;
        private bool _isCheckered;
        private bool _isFcy;
        private bool _isSafetyCar;
        private bool _isInMyTeam;
        private bool _isEnemyToFollow;

        #endregion

        #region Properties     	

        /// <summary>
        /// AutoGenerateField = false keeps UIs generated from data annotations from creating a
        /// column or field for the identifiers.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public long Id
        {
            get { return _id; }
            set
            {
                if (_id != value)
                {
                    _id = value;
                    OnPropertyChanged("Id");
                }
            }
        }

        [Display(AutoGenerateField = false)]
        public long SessionId
        {
            get { return _sessionId; }
            set
            {
                if (_sessionId != value)
                {
                    _sessionId = value;
                    OnPropertyChanged("SessionId");
                }
            }
        }

        [Display(ShortName = "Message", Description = "The race message")]
        public string Message
        {
            get { return _message; }
            set
            {
                if (_message != value)
                {
                    _message = value;
                    OnPropertyChanged("Message");
                }
            }
        }

        /// <summary>
        /// Unlike the long timestamps in RaceItemViewModel, this is already a DateTime, so no
        /// conversion or derived properties are involved.
        /// </summary>
        [Display(ShortName = "Time", Description = "The time when the race message was received")]
        public DateTime? PassingTime
        {
            get { return _passingTime; }
            set
            {
                if (_passingTime != value)
                {
                    _passingTime = value;
                    OnPropertyChanged("PassingTime");
                }
            }
        }

        [Display(ShortName = "Race time", Description = "The time since the beginning of the race")]
        public TimeSpan? RaceTime
        {
            get { return _raceTime; }
            set
            {
                if (_raceTime != value)
                {
                    _raceTime = value;
                    OnPropertyChanged("RaceTime");
                }
            }
        }

        /// <summary>
        /// The flag setters are independent: setting one never clears another, so several can be
        /// true at once and callers must clear the old state themselves.
        /// </summary>
        public bool IsGreen
        {
            get { return _isGreen; }
            set
            {
                if (_isGreen != value)
                {
                    _isGreen = value;
                    OnPropertyChanged("IsGreen");
                }
            }
        }
        public bool IsYellow
        {
            get { return _isYellow; }
            set
            {
                if (_isYellow != value)
                {
                    _isYellow = value;
                    OnPropertyChanged("IsYellow");
                }
            }
        }

        public bool IsRed
        {
            get { return _isRed; }
            set
            {
                if (_isRed != value)
                {
                    _isRed = value;
                    OnPropertyChanged("IsRed");
                }
            }
        }

        public bool IsCheckered
        {
            get { return _isCheckered; }
            set
            {
                if (_isCheckered != value)
                {
                    _isCheckered = value;
                    OnPropertyChanged("IsCheckered");
                }
            }
        }

        public bool IsFcy
        {
            get { return _isFcy; }
            set
            {
                if (_isFcy != value)
                {
                    _isFcy = value;
                    OnPropertyChanged("IsFcy");
                }
            }
        }

        public bool IsSafetyCar
        {
            get { return _isSafetyCar; }
            set
            {
                if (_isSafetyCar != value)
                {
                    _isSafetyCar = value;
                    OnPropertyChanged("IsSafetyCar");
                }
            }
        }

        /// <summary>
        /// These two describe how the message relates to the viewer's team rather than the track
        /// state, and like the flags they carry no Display attribute.
        /// </summary>
        public bool IsInMyTeam
        {
            get { return _isInMyTeam; }
            set
            {
                if (_isInMyTeam != value)
                {
                    _isInMyTeam = value;
                    OnPropertyChanged("IsInMyTeam");
                }
            }
        }

        public bool IsEnemyToFollow
        {
            get { return _isEnemyToFollow; }
            set
            {
                if (_isEnemyToFollow != value)
                {
                    _isEnemyToFollow = value;
                    OnPropertyChanged("IsEnemyToFollow");
                }
            }
        }

        #endregion
    }
}
