/*
 * Presents one text message, linked to its car, as a set of bindable properties grouped under
 * "Text message" for a property editor. The constructor copies the message's fields once and fixes
 * the display colours, and each setter then raises a change only when the value actually differs.
 * `TimeString` and `HasRecord` are derived from the message at construction and are not recomputed
 * when `StartTime` or other properties change later.
 */
using System;
using System.ComponentModel;
using Atom.Core.Editors;
using Atom.Mvp.Wpf;
using LorroRix.ObjectData;
using Color = System.Windows.Media.Color;
// ReSharper disable InconsistentNaming

namespace LorroRix.Client.ObjectData.ViewModel
{
    /// <summary>
    /// Each setter compares with the current value first, so assigning an unchanged value raises no
    /// notification.
    /// </summary>
    public class TextMessageViewModel : ViewModelBase
    {
        private long _id;
        private CarViewModel _car;
        private string _text;
        private DateTime _startTime;
        private DateTime? _endTime;
        private string _timeString;
        private string _from;
        private bool _hasRecord;
        private Color _backColor;
        private Color _textColor;
        private bool _isVisible;
        private bool _isUrgent;
        private bool _isFollow;
        private string _tags;

        public TextMessageViewModel()
        {
        }

        /// <summary>
        /// A null message returns before anything is stored, including the car, so the instance
        /// keeps every default just like the parameterless constructor.
        /// </summary>
        public TextMessageViewModel(TextMessage textMessage, CarViewModel car) : this()
        {
            if (textMessage == null)
            {
                return;
            }

            _id = textMessage.Id;
            _car = car;
            _text = textMessage.Text;
            _startTime = textMessage.StartTime;
            _endTime = textMessage.EndTime;
            // The time text is taken from `StartTime` only here; later changes to `StartTime`
            // leave `TimeString` as it is.
            _timeString = textMessage.StartTime.ToLongTimeString();
            _from = textMessage.From;
            // Only a positive record id counts as a record, e.g. 0 or -1 gives false.
            _hasRecord = textMessage.RecordId > 0;
            // Every message starts with an opaque dark grey background and light grey text
            // regardless of its content; the fields are not read from the message.
            _backColor = Color.FromArgb(255, 42, 42, 42);
            _textColor = System.Windows.Media.Colors.LightGray;
            _isUrgent = textMessage.IsUrgent;
            _isFollow = textMessage.IsFollow;
            // `_isVisible` is not taken from the message, so it starts as false until set.
            _tags = textMessage.Tags;
        }

        /// <summary>
        /// Declared with new, hiding any inherited `Id` member, and marked Browsable(false) so the
        /// property editor does not show it.
        /// </summary>
        [Browsable(false)]
        public new long Id
        {
            get => _id;
            set
            {
                if (_id != value)
                {
                    _id = value;
                    OnPropertyChanged(nameof(Id));
                }
            }
        }

        [Category("Text message")]
        [DisplayName("Car")]
        [Description("The associated car.")]
        [PropertyOrder(1)]
        [Browsable(true)]
        public CarViewModel Car
        {
            // Comparison uses !=, so a different car instance with the same data still counts as a
            // change.
            get => _car;
            set
            {
                if (_car != value)
                {
                    _car = value;
                    OnPropertyChanged(nameof(Car));
                }
            }
        }

        [Category("Text message")]
        [DisplayName("Text")]
        [Description("The message text.")]
        [PropertyOrder(2)]
        [Browsable(true)]
        public string Text
        {
            get => _text;
            set
            {
                if (_text != value)
                {
                    _text = value;
                    OnPropertyChanged(nameof(Text));
                }
            }
        }

        [Category("Text message")]
        [DisplayName("Start time")]
        [Description("The message start time.")]
        [PropertyOrder(3)]
        [Browsable(true)]
        public DateTime StartTime
        {
            get => _startTime;
            set
            {
                if (_startTime != value)
                {
                    _startTime = value;
                    OnPropertyChanged(nameof(StartTime));
                }
            }
        }

        [Category("Text message")]
        [DisplayName("End time")]
        [Description("The message end time.")]
        [PropertyOrder(4)]
        [Browsable(true)]
        public DateTime? EndTime
        {
            get => _endTime;
            set
            {
                if (_endTime != value)
                {
                    _endTime = value;
                    OnPropertyChanged(nameof(EndTime));
                }
            }
        }

        public string TimeString
        {
            get => _timeString;
            set
            {
                if (_timeString != value)
                {
                    _timeString = value;
                    OnPropertyChanged(nameof(TimeString));
                }
            }
        }

        [Category("Text message")]
        [DisplayName("From")]
        [Description("The message origin.")]
        [PropertyOrder(5)]
        [Browsable(true)]
        public string From
        {
            get => _from;
            set
            {
                if (_from != value)
                {
                    _from = value;
                    OnPropertyChanged(nameof(From));
                }
            }
        }

        /// <summary>
        /// Hidden from the property editor; it exists for binding and reflects the record id check
        /// made in the constructor.
        /// </summary>
        [Browsable(false)]
        public bool HasRecord
        {
            get => _hasRecord;
            set
            {
                if (_hasRecord != value)
                {
                    _hasRecord = value;
                    OnPropertyChanged(nameof(HasRecord));
                }
            }
        }

        [Category("Text message")]
        [DisplayName("Back color")]
        [Description("The back color.")]
        [PropertyOrder(6)]
        [Browsable(true)]
        public Color BackColor
        {
            get => _backColor;
            set
            {
                if (_backColor != value)
                {
                    _backColor = value;
                    OnPropertyChanged(nameof(BackColor));
                }
            }
        }

        [Category("Text message")]
        [DisplayName("Text color")]
        [Description("The text color.")]
        [PropertyOrder(7)]
        [Browsable(true)]
        public Color TextColor
        {
            get => _textColor;
            set
            {
                if (_textColor != value)
                {
                    _textColor = value;
                    OnPropertyChanged(nameof(TextColor));
                }
            }
        }

        [Category("Text message")]
        [DisplayName("Is visible")]
        [Description("True if the message is visible.")]
        [PropertyOrder(8)]
        [Browsable(true)]
        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                if (_isVisible != value)
                {
                    _isVisible = value;
                    OnPropertyChanged(nameof(IsVisible));
                }
            }
        }

        [Category("Text message")]
        [DisplayName("Is urgent")]
        [Description("True if the message is urgent.")]
        [PropertyOrder(9)]
        [Browsable(true)]
        public bool IsUrgent
        {
            get => _isUrgent;
            set
            {
                if (_isUrgent != value)
                {
                    _isUrgent = value;
                    OnPropertyChanged(nameof(IsUrgent));
                }
            }
        }

        [Category("Text message")]
        [DisplayName("Is follow")]
        [Description("True if the message is followed.")]
        [PropertyOrder(10)]
        [Browsable(true)]
        public bool IsFollow
        {
            get => _isFollow;
            set
            {
                if (_isFollow != value)
                {
                    _isFollow = value;
                    OnPropertyChanged(nameof(IsFollow));
                }
            }
        }

        /// <summary>
        /// Its PropertyOrder value of 8 equals that of `IsVisible`, so their relative order in the
        /// editor depends on how the editor breaks ties.
        /// </summary>
        [Category("Text message")]
        [DisplayName("Tags")]
        [Description("Text tags for the message.")]
        [PropertyOrder(8)]
        [Browsable(true)]
        public string Tags
        {
            get => _tags;
            set
            {
                if (_tags != value)
                {
                    _tags = value;
                    OnPropertyChanged(nameof(Tags));
                }
            }
        }
    }
}
