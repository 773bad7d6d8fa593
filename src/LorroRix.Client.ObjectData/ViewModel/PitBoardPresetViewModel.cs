/*
 * Holds a pit board preset for editing: its id, name, three flags for which laps of a stint it
 * applies to, and an observable list of element view models, one per DisplayItemInformation in the
 * preset. The constructor and CopyValueFrom build that list from the preset's Items, and
 * CopyValueFrom first has the preset deserialize its JSON items when Items is empty. UsageText
 * turns the three lap flags into a short label, and each flag's setter raises it. Duplicate copies
 * the element list through each element's own Duplicate.
 */
using Atom.Core;
using Atom.Core.Editors;
using Atom.Mvp.Wpf;
using LorroRix.ObjectData;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace LorroRix.Client.ObjectData.ViewModel
{
    public class PitBoardPresetViewModel : ViewModelBase
    {
        private long _id;
        private string _name;
        /// <summary>
        /// Neither the constructor nor CopyValueFrom reads these lap-usage flags from the preset,
        /// so they start false and change only through their setters or Duplicate.
        /// </summary>
        private bool _isSecondToLastLapPreset;
        private bool _isLastLapPreset;
        private bool _isOtherLapsPreset;

        /// <summary>
        /// Starts as an empty collection, so Content is non-null unless a caller assigns null.
        /// </summary>
        private ObservableCollection<PitBoardPresetElementViewModel> _content = new ObservableCollection<PitBoardPresetElementViewModel>();

        public PitBoardPresetViewModel()
        {
        }

        /// <summary>
        /// Fills the fields directly, without notifications. Only preset.Items is read, so a preset
        /// whose items exist only as JSON gives an empty Content here, unlike CopyValueFrom.
        /// </summary>
        public PitBoardPresetViewModel(PitBoardPreset preset)
            : this()
        {
            if (preset == null)
                return;

            _id = preset.Id;
            _name = preset.Name;
            if (!EnumerableTools.IsNullOrEmpty(preset.Items))
            {
                foreach (DisplayItemInformation item in preset.Items)
                {
                    _content.Add(new PitBoardPresetElementViewModel(item));
                }
            }
        }

        #region Inherited

        [Browsable(false)]
        public long Id
        {
            get { return _id; }
            set
            {
                if (_id != value)
                {
                    _id = value;
                    OnPropertyChanged(nameof(Id));
                }
            }
        }

        /// <summary>
        /// Gets or sets name
        /// </summary>
        [Category("Pit Board Preset")]
        [DisplayName("Preset name")]
        [global::System.ComponentModel.Description("The Pit Board preset name.")]
        [PropertyOrder(1)]
        [Browsable(true)]
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged(nameof(Name));
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this preset is used for the second-to-last lap of the stint.
        /// </summary>
        [Category("Pit Board Preset")]
        [DisplayName("Is second-to-last lap")]
        [global::System.ComponentModel.Description("When checked, this Pit Board preset will be used for the second-to-last lap of the stint.")]
        [PropertyOrder(2)]
        [Browsable(true)]
        public bool IsSecondToLastLapPreset
        {
            get { return _isSecondToLastLapPreset; }
            set
            {
                if (_isSecondToLastLapPreset != value)
                {
                    _isSecondToLastLapPreset = value;
                    OnPropertyChanged(nameof(IsSecondToLastLapPreset));
                    OnPropertyChanged(nameof(UsageText));
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this preset is used for the last lap of the stint.
        /// </summary>
        [Category("Pit Board Preset")]
        [DisplayName("Is last lap")]
        [global::System.ComponentModel.Description("When checked, this Pit Board preset will be used for the last lap of the stint.")]
        [PropertyOrder(3)]
        [Browsable(true)]
        public bool IsLastLapPreset
        {
            get { return _isLastLapPreset; }
            set
            {
                if (_isLastLapPreset != value)
                {
                    _isLastLapPreset = value;
                    OnPropertyChanged(nameof(IsLastLapPreset));
                    OnPropertyChanged(nameof(UsageText));
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this preset is used for the other lap of the stint.
        /// </summary>
        [Category("Pit Board Preset")]
        [DisplayName("Is other laps")]
        [global::System.ComponentModel.Description("When checked, this Pit Board preset will be used for the other laps of the stint.")]
        [PropertyOrder(3)]
        [Browsable(true)]
        public bool IsOtherLapsPreset
        {
            get { return _isOtherLapsPreset; }
            set
            {
                if (_isOtherLapsPreset != value)
                {
                    _isOtherLapsPreset = value;
                    OnPropertyChanged(nameof(IsOtherLapsPreset));
                    OnPropertyChanged(nameof(UsageText));
                }
            }
        }

        [Browsable(false)]
        public string UsageText
        {
            // Joins the set flags in a fixed order with ", " and adds " lap", made plural once two
            // flags are joined or Standard is included. For example, only Last gives "Last lap",
            // 2nd to last plus Last gives "2nd to last, Last laps", only Other gives "Standard
            // laps", and all three give "2nd to last, Last, Standard laps".
            get
            {
                string result = string.Empty;
                bool isPlural = false;
                if (_isSecondToLastLapPreset)
                {
                    result += "2nd to last";
                }

                if (_isLastLapPreset)
                {
                    if (_isSecondToLastLapPreset)
                    {
                        result += ", ";
                        isPlural = true;
                    }
                    result += "Last";
                }

                if (_isOtherLapsPreset)
                {
                    if (_isSecondToLastLapPreset || _isLastLapPreset)
                    {
                        result += ", ";
                    }
                    result += "Standard";
                    isPlural = true;
                }

                // The string is checked as a character sequence, so with no flag set the result
                // stays empty and gets no suffix.
                if (!EnumerableTools.IsNullOrEmpty(result))
                {
                    result += " lap" + (isPlural ? "s" : string.Empty);
                }
                return result;
            }
        }

        /// <summary>
        /// Gets or sets the content.
        /// </summary>
        [Browsable(false)]
        public ObservableCollection<PitBoardPresetElementViewModel> Content
        {
            get { return _content; }
            // Replacing the collection raises Content, while adds to and removals from the current
            // collection are reported by the collection itself.
            set
            {
                if (_content != value)
                {
                    _content = value;
                    OnPropertyChanged(nameof(Content));
                }
            }
        }

        #endregion

        /// <summary>
        /// Copies fields directly, Id included, and duplicates elements one by one. Each element
        /// copy keeps its Id, so the new preset's elements share Guids with the originals. A null
        /// _content leaves the copy with its own empty collection.
        /// </summary>
        public PitBoardPresetViewModel Duplicate()
        {
            PitBoardPresetViewModel newViewModel = new PitBoardPresetViewModel()
            {
                _id = _id,
                _name = _name,
                _isSecondToLastLapPreset = _isSecondToLastLapPreset,
                _isLastLapPreset = _isLastLapPreset,
                _isOtherLapsPreset = _isOtherLapsPreset
            };
            if (_content != null)
            {
                newViewModel._content = new ObservableCollection<PitBoardPresetElementViewModel>();
                foreach (var content in _content)
                {
                    newViewModel._content.Add(content.Duplicate());
                }
            }
            return newViewModel;
        }

        /// <summary>
        /// Updates this instance in place through setters, so bindings see Id, Name and a new
        /// Content; the lap flags keep their current values, and a null preset changes nothing.
        /// </summary>
        public void CopyValueFrom(PitBoardPreset preset)
        {
            if(preset == null)
                return;

            Id = preset.Id;
            Name = preset.Name;

            // A fresh collection is assigned before it is filled, so the previous element view
            // models are dropped rather than cleared, and the Content notification fires while the
            // new list is still empty.
            Content = new ObservableCollection<PitBoardPresetElementViewModel>();
            // When Items is empty but JsonItems has data, the passed-in preset is asked to
            // deserialize them, which changes that preset; Items is then checked again below.
            if (EnumerableTools.IsNullOrEmpty(preset.Items) && !EnumerableTools.IsNullOrEmpty(preset.JsonItems))
            {
                preset.DeserializeItemsFromJSON();
            }
            if (!EnumerableTools.IsNullOrEmpty(preset.Items))
            {
                foreach (DisplayItemInformation item in preset.Items)
                {
                    Content.Add(new PitBoardPresetElementViewModel(item));
                }
            }
        }

        /// <summary>The preset the editor opens on.</summary>
        public bool IsMasterView { get; set; }
    }
}
