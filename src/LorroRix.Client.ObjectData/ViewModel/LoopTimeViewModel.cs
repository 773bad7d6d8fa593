/*
 * Holds one lap's loop data for display: 49 current loop times, this car's 49 best loop times, a
 * per-loop copy of the overall bests and four per-loop flag arrays, with property notifications
 * raised on change. Current times arrive one at a time through SetLoopTime, which uses the
 * TimeType to pick the matching Ln setter. Car bests arrive as a whole array, either through
 * BestCarLoopArray or from a calculation result via SetLoopTimeCalculationResult. The best-car and
 * best-overall flags are computed only inside the two array setters, by comparing each incoming
 * best with the current time already stored, so the flags reflect loop times as of that call.
 */
using Atom.Core;
using Atom.Mvp.Wpf;
using LorroRix.Client.ObjectData.Calculation;
using LorroRix.ObjectData;
using LorroRix.ObjectData.Types;
using LorroRix.StaticData;
using System;
using System.ComponentModel.DataAnnotations;

namespace LorroRix.Client.ObjectData.ViewModel;

/// <summary>
/// Each lap row holds 49 current loop times (L1 to L49), this car's 49 best loop times (BestL1 to
/// BestL49), and a copy of the overall bests. Four bool arrays go with them: best for the car, best
/// overall, improved for the car and improved overall. The code assumes loop n maps to index n-1
/// throughout.
/// </summary>
public class LoopTimeViewModel : ViewModelBase, IObjectWithContext
{
    /// <summary>
    /// Backing fields for the current time of each loop; null means no time has been recorded.
    /// Every write in this class goes through the matching Ln setter, which keeps the Ln and
    /// LnSeconds notifications in step. A direct write to a field would leave both stale in any
    /// binding.
    /// </summary>
    private TimeSpan? _l1;
    private TimeSpan? _l2;
    private TimeSpan? _l3;
    private TimeSpan? _l4;
    private TimeSpan? _l5;
    private TimeSpan? _l6;
    private TimeSpan? _l7;
    private TimeSpan? _l8;
    private TimeSpan? _l9;
    private TimeSpan? _l10;
    private TimeSpan? _l11;
    private TimeSpan? _l12;
    private TimeSpan? _l13;
    private TimeSpan? _l14;
    private TimeSpan? _l15;
    private TimeSpan? _l16;
    private TimeSpan? _l17;
    private TimeSpan? _l18;
    private TimeSpan? _l19;
    private TimeSpan? _l20;
    private TimeSpan? _l21;
    private TimeSpan? _l22;
    private TimeSpan? _l23;
    private TimeSpan? _l24;
    private TimeSpan? _l25;
    private TimeSpan? _l26;
    private TimeSpan? _l27;
    private TimeSpan? _l28;
    private TimeSpan? _l29;
    private TimeSpan? _l30;
    private TimeSpan? _l31;
    private TimeSpan? _l32;
    private TimeSpan? _l33;
    private TimeSpan? _l34;
    private TimeSpan? _l35;
    private TimeSpan? _l36;
    private TimeSpan? _l37;
    private TimeSpan? _l38;
    private TimeSpan? _l39;
    private TimeSpan? _l40;
    private TimeSpan? _l41;
    private TimeSpan? _l42;
    private TimeSpan? _l43;
    private TimeSpan? _l44;
    private TimeSpan? _l45;
    private TimeSpan? _l46;
    private TimeSpan? _l47;
    private TimeSpan? _l48;
    /// <summary>
    /// The count of 49 is fixed in many places at once: these fields, the Ln, BestLn and LnSeconds
    /// properties, the five array sizes, the loop bounds in both array setters and the cases in
    /// each TimeType switch. Changing the number of loops means changing all of them together, or
    /// the index-to-loop mapping no longer lines up.
    /// </summary>
    private TimeSpan? _l49;

    /// <summary>
    /// Backing fields for this car's best time per loop. The BestCarLoopArray getter reads them
    /// directly into a fresh array. Writes in this class go through the BestLn setters, either from
    /// SetBestLoopTime or from the clearing branch of the BestCarLoopArray setter.
    /// </summary>
    private TimeSpan? _bestL1;
    private TimeSpan? _bestL2;
    private TimeSpan? _bestL3;
    private TimeSpan? _bestL4;
    private TimeSpan? _bestL5;
    private TimeSpan? _bestL6;
    private TimeSpan? _bestL7;
    private TimeSpan? _bestL8;
    private TimeSpan? _bestL9;
    private TimeSpan? _bestL10;
    private TimeSpan? _bestL11;
    private TimeSpan? _bestL12;
    private TimeSpan? _bestL13;
    private TimeSpan? _bestL14;
    private TimeSpan? _bestL15;
    private TimeSpan? _bestL16;
    private TimeSpan? _bestL17;
    private TimeSpan? _bestL18;
    private TimeSpan? _bestL19;
    private TimeSpan? _bestL20;
    private TimeSpan? _bestL21;
    private TimeSpan? _bestL22;
    private TimeSpan? _bestL23;
    private TimeSpan? _bestL24;
    private TimeSpan? _bestL25;
    private TimeSpan? _bestL26;
    private TimeSpan? _bestL27;
    private TimeSpan? _bestL28;
    private TimeSpan? _bestL29;
    private TimeSpan? _bestL30;
    private TimeSpan? _bestL31;
    private TimeSpan? _bestL32;
    private TimeSpan? _bestL33;
    private TimeSpan? _bestL34;
    private TimeSpan? _bestL35;
    private TimeSpan? _bestL36;
    private TimeSpan? _bestL37;
    private TimeSpan? _bestL38;
    private TimeSpan? _bestL39;
    private TimeSpan? _bestL40;
    private TimeSpan? _bestL41;
    private TimeSpan? _bestL42;
    private TimeSpan? _bestL43;
    private TimeSpan? _bestL44;
    private TimeSpan? _bestL45;
    private TimeSpan? _bestL46;
    private TimeSpan? _bestL47;
    private TimeSpan? _bestL48;
    /// <summary>
    /// Like the current-time fields, these carry no flag of their own. Whether slot n counts as the
    /// car's best is held in _isBestCarLoopArray at index n-1, and it is refreshed only when a
    /// whole best array is assigned.
    /// </summary>
    private TimeSpan? _bestL49;

    /// <summary>
    /// All five per-loop arrays are sized to 49, one slot per loop. Slot k belongs to loop k+1, and
    /// the setters index them from 0 to 48 without checking bounds.
    /// </summary>
    private bool[] _isBestOverallLoopArray = new bool[49] { false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false };

    /// <summary>
    /// The BestCarLoopArray setter sets this per-loop flag to true when the incoming car best
    /// equals the loop's current time, and to false otherwise. The explicit list of falses gives
    /// the same contents as a plain new bool[49]. The field is never reassigned, so the reference
    /// handed out by IsBestCarLoopArray stays the same array for the object's lifetime.
    /// </summary>
    private bool[] _isBestCarLoopArray = new bool[49] { false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false };

    /// <summary>
    /// This array stays null in every slot until BestOverallLoopArray is assigned. Before that, a
    /// loop with no car best compares equal here.
    /// </summary>
    private TimeSpan?[] _bestOverallLoopArray = new TimeSpan?[49];

    /// <summary>
    /// No method here computes these improved-for-car flags. They start all false and change only
    /// when a whole array is assigned through IsImprovedCarLoopArray, which stores the caller's
    /// array in place of this one.
    /// </summary>
    private bool[] _isImprovedCarLoopArray = new bool[49] { false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false };

    /// <summary>
    /// This array works like the car array but holds overall improvement, and it is replaced only
    /// through IsImprovedOverallLoopArray. Because the reference is swapped, an array of any length
    /// can end up here. Nothing in this class indexes it, so the length is not checked.
    /// </summary>
    private bool[] _isImprovedOverallLoopArray = new bool[49] { false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false };

    #region Constructor

    /// <summary>
    /// The parameterless constructor leaves the ids at 0 and every loop, best and overall best
    /// null.
    /// </summary>
    public LoopTimeViewModel()
    {
    }

    /// <summary>
    /// SessionId, LapNumber and CarId are auto-properties that raise no notifications of their own.
    /// The BeginUpdate and EndUpdate pair brackets these assignments as one update on the base
    /// class.
    /// </summary>
    public LoopTimeViewModel(long sessionId, long carId, int lapNumber) : this()
    {
        // The ids are set between BeginUpdate and EndUpdate. All loop data still starts empty,
        // exactly as with the parameterless constructor chained through this().
        BeginUpdate();

        CarId = carId;
        LapNumber = lapNumber;
        SessionId = sessionId;

        // The three auto-property assignments above cannot throw, so EndUpdate is reached on every
        // call and always pairs with the BeginUpdate above.
        EndUpdate();
    }
    #endregion

    #region Properties

    /// <summary>
    /// AutoGenerateField = false keeps the ids out of automatically generated grid columns.
    /// </summary>
    [Display(AutoGenerateField = false)]
    public long SessionId { get; set; }
    /// <summary>
    /// LapNumber is an int, while both ids are long. ToString reads CarId and LapNumber; SessionId
    /// is stored but not read anywhere else in this class.
    /// </summary>
    [Display(AutoGenerateField = false)]
    public int LapNumber { get; set; }
    /// <summary>
    /// None of the three ids is validated. Zero or a negative value is accepted and printed as
    /// given by ToString.
    /// </summary>
    [Display(AutoGenerateField = false)]
    public long CarId { get; set; }

    /// <summary>
    /// L1Seconds uses the same ShortName "L1". When both are generated as columns, they share a
    /// header and differ only in value type: TimeSpan here, a double count of seconds there.
    /// </summary>
    [Display(ShortName = "L1", Description = "Loop time in location 1")]
    public TimeSpan? L1
    {
        // The getter returns the field unconverted. A null here also makes L1Seconds return a null
        // double.
        get { return _l1; }
        // The setter raises both L1 and L1Seconds, because the seconds column is derived from L1
        // and would otherwise show a stale value. Assigning an equal value, including null over
        // null, raises nothing. The other Ln setters follow the same pattern.
        set { if (_l1 != value) { _l1 = value; OnPropertyChanged(nameof(L1)); OnPropertyChanged(nameof(L1Seconds)); } }
    }
    /// <summary>
    /// L2 repeats L1's pattern with its own field _l2 and L2Seconds. A loop's property, backing
    /// field and seconds name must all carry the same number, since nothing checks that pairing.
    /// </summary>
    [Display(ShortName = "L2", Description = "Loop time in location 2")]
    public TimeSpan? L2
    {
        get { return _l2; }
        set { if (_l2 != value) { _l2 = value; OnPropertyChanged(nameof(L2)); OnPropertyChanged(nameof(L2Seconds)); } }
    }
    [Display(ShortName = "L3", Description = "Loop time in location 3")]
    public TimeSpan? L3
    {
        get { return _l3; }
        set { if (_l3 != value) { _l3 = value; OnPropertyChanged(nameof(L3)); OnPropertyChanged(nameof(L3Seconds)); } }
    }
    [Display(ShortName = "L4", Description = "Loop time in location 4")]
    public TimeSpan? L4
    {
        get { return _l4; }
        set { if (_l4 != value) { _l4 = value; OnPropertyChanged(nameof(L4)); OnPropertyChanged(nameof(L4Seconds)); } }
    }
    [Display(ShortName = "L5", Description = "Loop time in location 5")]
    public TimeSpan? L5
    {
        get { return _l5; }
        set { if (_l5 != value) { _l5 = value; OnPropertyChanged(nameof(L5)); OnPropertyChanged(nameof(L5Seconds)); } }
    }
    [Display(ShortName = "L6", Description = "Loop time in location 6")]
    public TimeSpan? L6
    {
        get { return _l6; }
        set { if (_l6 != value) { _l6 = value; OnPropertyChanged(nameof(L6)); OnPropertyChanged(nameof(L6Seconds)); } }
    }
    [Display(ShortName = "L7", Description = "Loop time in location 7")]
    public TimeSpan? L7
    {
        get { return _l7; }
        set { if (_l7 != value) { _l7 = value; OnPropertyChanged(nameof(L7)); OnPropertyChanged(nameof(L7Seconds)); } }
    }
    [Display(ShortName = "L8", Description = "Loop time in location 8")]
    public TimeSpan? L8
    {
        get { return _l8; }
        set { if (_l8 != value) { _l8 = value; OnPropertyChanged(nameof(L8)); OnPropertyChanged(nameof(L8Seconds)); } }
    }
    /// <summary>
    /// From L10 onward the names gain a second digit, but nothing else in the pattern changes. The
    /// number in the Display text matches the property number.
    /// </summary>
    [Display(ShortName = "L9", Description = "Loop time in location 9")]
    public TimeSpan? L9
    {
        get { return _l9; }
        set { if (_l9 != value) { _l9 = value; OnPropertyChanged(nameof(L9)); OnPropertyChanged(nameof(L9Seconds)); } }
    }
    [Display(ShortName = "L10", Description = "Loop time in location 10")]
    public TimeSpan? L10
    {
        get { return _l10; }
        set { if (_l10 != value) { _l10 = value; OnPropertyChanged(nameof(L10)); OnPropertyChanged(nameof(L10Seconds)); } }
    }
    [Display(ShortName = "L11", Description = "Loop time in location 11")]
    public TimeSpan? L11
    {
        get { return _l11; }
        set { if (_l11 != value) { _l11 = value; OnPropertyChanged(nameof(L11)); OnPropertyChanged(nameof(L11Seconds)); } }
    }
    [Display(ShortName = "L12", Description = "Loop time in location 12")]
    public TimeSpan? L12
    {
        get { return _l12; }
        set { if (_l12 != value) { _l12 = value; OnPropertyChanged(nameof(L12)); OnPropertyChanged(nameof(L12Seconds)); } }
    }
    [Display(ShortName = "L13", Description = "Loop time in location 13")]
    public TimeSpan? L13
    {
        get { return _l13; }
        set { if (_l13 != value) { _l13 = value; OnPropertyChanged(nameof(L13)); OnPropertyChanged(nameof(L13Seconds)); } }
    }
    [Display(ShortName = "L14", Description = "Loop time in location 14")]
    public TimeSpan? L14
    {
        get { return _l14; }
        set { if (_l14 != value) { _l14 = value; OnPropertyChanged(nameof(L14)); OnPropertyChanged(nameof(L14Seconds)); } }
    }
    [Display(ShortName = "L15", Description = "Loop time in location 15")]
    public TimeSpan? L15
    {
        get { return _l15; }
        set { if (_l15 != value) { _l15 = value; OnPropertyChanged(nameof(L15)); OnPropertyChanged(nameof(L15Seconds)); } }
    }
    [Display(ShortName = "L16", Description = "Loop time in location 16")]
    public TimeSpan? L16
    {
        get { return _l16; }
        set { if (_l16 != value) { _l16 = value; OnPropertyChanged(nameof(L16)); OnPropertyChanged(nameof(L16Seconds)); } }
    }
    [Display(ShortName = "L17", Description = "Loop time in location 17")]
    public TimeSpan? L17
    {
        get { return _l17; }
        set { if (_l17 != value) { _l17 = value; OnPropertyChanged(nameof(L17)); OnPropertyChanged(nameof(L17Seconds)); } }
    }
    [Display(ShortName = "L18", Description = "Loop time in location 18")]
    public TimeSpan? L18
    {
        get { return _l18; }
        set { if (_l18 != value) { _l18 = value; OnPropertyChanged(nameof(L18)); OnPropertyChanged(nameof(L18Seconds)); } }
    }
    [Display(ShortName = "L19", Description = "Loop time in location 19")]
    public TimeSpan? L19
    {
        get { return _l19; }
        set { if (_l19 != value) { _l19 = value; OnPropertyChanged(nameof(L19)); OnPropertyChanged(nameof(L19Seconds)); } }
    }
    [Display(ShortName = "L20", Description = "Loop time in location 20")]
    public TimeSpan? L20
    {
        get { return _l20; }
        set { if (_l20 != value) { _l20 = value; OnPropertyChanged(nameof(L20)); OnPropertyChanged(nameof(L20Seconds)); } }
    }
    [Display(ShortName = "L21", Description = "Loop time in location 21")]
    public TimeSpan? L21
    {
        get { return _l21; }
        set { if (_l21 != value) { _l21 = value; OnPropertyChanged(nameof(L21)); OnPropertyChanged(nameof(L21Seconds)); } }
    }
    [Display(ShortName = "L22", Description = "Loop time in location 22")]
    public TimeSpan? L22
    {
        get { return _l22; }
        set { if (_l22 != value) { _l22 = value; OnPropertyChanged(nameof(L22)); OnPropertyChanged(nameof(L22Seconds)); } }
    }
    [Display(ShortName = "L23", Description = "Loop time in location 23")]
    public TimeSpan? L23
    {
        get { return _l23; }
        set { if (_l23 != value) { _l23 = value; OnPropertyChanged(nameof(L23)); OnPropertyChanged(nameof(L23Seconds)); } }
    }
    [Display(ShortName = "L24", Description = "Loop time in location 24")]
    public TimeSpan? L24
    {
        get { return _l24; }
        set { if (_l24 != value) { _l24 = value; OnPropertyChanged(nameof(L24)); OnPropertyChanged(nameof(L24Seconds)); } }
    }
    [Display(ShortName = "L25", Description = "Loop time in location 25")]
    public TimeSpan? L25
    {
        get { return _l25; }
        set { if (_l25 != value) { _l25 = value; OnPropertyChanged(nameof(L25)); OnPropertyChanged(nameof(L25Seconds)); } }
    }
    [Display(ShortName = "L26", Description = "Loop time in location 26")]
    public TimeSpan? L26
    {
        get { return _l26; }
        set { if (_l26 != value) { _l26 = value; OnPropertyChanged(nameof(L26)); OnPropertyChanged(nameof(L26Seconds)); } }
    }
    [Display(ShortName = "L27", Description = "Loop time in location 27")]
    public TimeSpan? L27
    {
        get { return _l27; }
        set { if (_l27 != value) { _l27 = value; OnPropertyChanged(nameof(L27)); OnPropertyChanged(nameof(L27Seconds)); } }
    }
    [Display(ShortName = "L28", Description = "Loop time in location 28")]
    public TimeSpan? L28
    {
        get { return _l28; }
        set { if (_l28 != value) { _l28 = value; OnPropertyChanged(nameof(L28)); OnPropertyChanged(nameof(L28Seconds)); } }
    }
    [Display(ShortName = "L29", Description = "Loop time in location 29")]
    public TimeSpan? L29
    {
        get { return _l29; }
        set { if (_l29 != value) { _l29 = value; OnPropertyChanged(nameof(L29)); OnPropertyChanged(nameof(L29Seconds)); } }
    }
    [Display(ShortName = "L30", Description = "Loop time in location 30")]
    public TimeSpan? L30
    {
        get { return _l30; }
        set { if (_l30 != value) { _l30 = value; OnPropertyChanged(nameof(L30)); OnPropertyChanged(nameof(L30Seconds)); } }
    }
    [Display(ShortName = "L31", Description = "Loop time in location 31")]
    public TimeSpan? L31
    {
        get { return _l31; }
        set { if (_l31 != value) { _l31 = value; OnPropertyChanged(nameof(L31)); OnPropertyChanged(nameof(L31Seconds)); } }
    }
    [Display(ShortName = "L32", Description = "Loop time in location 32")]
    public TimeSpan? L32
    {
        get { return _l32; }
        set { if (_l32 != value) { _l32 = value; OnPropertyChanged(nameof(L32)); OnPropertyChanged(nameof(L32Seconds)); } }
    }
    [Display(ShortName = "L33", Description = "Loop time in location 33")]
    public TimeSpan? L33
    {
        get { return _l33; }
        set { if (_l33 != value) { _l33 = value; OnPropertyChanged(nameof(L33)); OnPropertyChanged(nameof(L33Seconds)); } }
    }
    [Display(ShortName = "L34", Description = "Loop time in location 34")]
    public TimeSpan? L34
    {
        get { return _l34; }
        set { if (_l34 != value) { _l34 = value; OnPropertyChanged(nameof(L34)); OnPropertyChanged(nameof(L34Seconds)); } }
    }
    [Display(ShortName = "L35", Description = "Loop time in location 35")]
    public TimeSpan? L35
    {
        get { return _l35; }
        set { if (_l35 != value) { _l35 = value; OnPropertyChanged(nameof(L35)); OnPropertyChanged(nameof(L35Seconds)); } }
    }
    [Display(ShortName = "L36", Description = "Loop time in location 36")]
    public TimeSpan? L36
    {
        get { return _l36; }
        set { if (_l36 != value) { _l36 = value; OnPropertyChanged(nameof(L36)); OnPropertyChanged(nameof(L36Seconds)); } }
    }
    [Display(ShortName = "L37", Description = "Loop time in location 37")]
    public TimeSpan? L37
    {
        get { return _l37; }
        set { if (_l37 != value) { _l37 = value; OnPropertyChanged(nameof(L37)); OnPropertyChanged(nameof(L37Seconds)); } }
    }
    [Display(ShortName = "L38", Description = "Loop time in location 38")]
    public TimeSpan? L38
    {
        get { return _l38; }
        set { if (_l38 != value) { _l38 = value; OnPropertyChanged(nameof(L38)); OnPropertyChanged(nameof(L38Seconds)); } }
    }
    [Display(ShortName = "L39", Description = "Loop time in location 39")]
    public TimeSpan? L39
    {
        get { return _l39; }
        set { if (_l39 != value) { _l39 = value; OnPropertyChanged(nameof(L39)); OnPropertyChanged(nameof(L39Seconds)); } }
    }
    [Display(ShortName = "L40", Description = "Loop time in location 40")]
    public TimeSpan? L40
    {
        get { return _l40; }
        set { if (_l40 != value) { _l40 = value; OnPropertyChanged(nameof(L40)); OnPropertyChanged(nameof(L40Seconds)); } }
    }
    [Display(ShortName = "L41", Description = "Loop time in location 41")]
    public TimeSpan? L41
    {
        get { return _l41; }
        set { if (_l41 != value) { _l41 = value; OnPropertyChanged(nameof(L41)); OnPropertyChanged(nameof(L41Seconds)); } }
    }
    [Display(ShortName = "L42", Description = "Loop time in location 42")]
    public TimeSpan? L42
    {
        get { return _l42; }
        set { if (_l42 != value) { _l42 = value; OnPropertyChanged(nameof(L42)); OnPropertyChanged(nameof(L42Seconds)); } }
    }
    [Display(ShortName = "L43", Description = "Loop time in location 43")]
    public TimeSpan? L43
    {
        get { return _l43; }
        set { if (_l43 != value) { _l43 = value; OnPropertyChanged(nameof(L43)); OnPropertyChanged(nameof(L43Seconds)); } }
    }
    [Display(ShortName = "L44", Description = "Loop time in location 44")]
    public TimeSpan? L44
    {
        get { return _l44; }
        set { if (_l44 != value) { _l44 = value; OnPropertyChanged(nameof(L44)); OnPropertyChanged(nameof(L44Seconds)); } }
    }
    [Display(ShortName = "L45", Description = "Loop time in location 45")]
    public TimeSpan? L45
    {
        get { return _l45; }
        set { if (_l45 != value) { _l45 = value; OnPropertyChanged(nameof(L45)); OnPropertyChanged(nameof(L45Seconds)); } }
    }
    [Display(ShortName = "L46", Description = "Loop time in location 46")]
    public TimeSpan? L46
    {
        get { return _l46; }
        set { if (_l46 != value) { _l46 = value; OnPropertyChanged(nameof(L46)); OnPropertyChanged(nameof(L46Seconds)); } }
    }
    [Display(ShortName = "L47", Description = "Loop time in location 47")]
    public TimeSpan? L47
    {
        get { return _l47; }
        set { if (_l47 != value) { _l47 = value; OnPropertyChanged(nameof(L47)); OnPropertyChanged(nameof(L47Seconds)); } }
    }
    [Display(ShortName = "L48", Description = "Loop time in location 48")]
    public TimeSpan? L48
    {
        get { return _l48; }
        set { if (_l48 != value) { _l48 = value; OnPropertyChanged(nameof(L48)); OnPropertyChanged(nameof(L48Seconds)); } }
    }
    [Display(ShortName = "L49", Description = "Loop time in location 49")]
    public TimeSpan? L49
    {
        get { return _l49; }
        // L49 is the last loop. Its position in each flag array is index 48, the highest index the
        // array setters touch.
        set { if (_l49 != value) { _l49 = value; OnPropertyChanged(nameof(L49)); OnPropertyChanged(nameof(L49Seconds)); } }
    }

    /// <summary>
    /// The BestLn properties have no Seconds counterpart, so each setter raises a single
    /// notification. Their ShortName carries a "Best" prefix, which keeps their headers distinct
    /// from the Ln columns.
    /// </summary>
    [Display(ShortName = "Best L1", Description = "Best Loop time in location 1")]
    public TimeSpan? BestL1
    {
        // GetBestLoopTime reads this getter. The BestCarLoopArray getter bypasses it and reads
        // _bestL1 directly, with the same result.
        get { return _bestL1; }
        // Only BestL1 is raised here. The best-car and best-overall flags for this loop are
        // recomputed only through the array setters, not by assigning this property directly.
        set { if (_bestL1 != value) { _bestL1 = value; OnPropertyChanged(nameof(BestL1)); } }
    }
    [Display(ShortName = "Best L2", Description = "Best Loop time in location 2")]
    public TimeSpan? BestL2
    {
        get { return _bestL2; }
        set { if (_bestL2 != value) { _bestL2 = value; OnPropertyChanged(nameof(BestL2)); } }
    }
    [Display(ShortName = "Best L3", Description = "Best Loop time in location 3")]
    public TimeSpan? BestL3
    {
        get { return _bestL3; }
        set { if (_bestL3 != value) { _bestL3 = value; OnPropertyChanged(nameof(BestL3)); } }
    }
    [Display(ShortName = "Best L4", Description = "Best Loop time in location 4")]
    public TimeSpan? BestL4
    {
        get { return _bestL4; }
        set { if (_bestL4 != value) { _bestL4 = value; OnPropertyChanged(nameof(BestL4)); } }
    }
    [Display(ShortName = "Best L5", Description = "Best Loop time in location 5")]
    public TimeSpan? BestL5
    {
        get { return _bestL5; }
        set { if (_bestL5 != value) { _bestL5 = value; OnPropertyChanged(nameof(BestL5)); } }
    }
    [Display(ShortName = "Best L6", Description = "Best Loop time in location 6")]
    public TimeSpan? BestL6
    {
        get { return _bestL6; }
        set { if (_bestL6 != value) { _bestL6 = value; OnPropertyChanged(nameof(BestL6)); } }
    }
    [Display(ShortName = "Best L7", Description = "Best Loop time in location 7")]
    public TimeSpan? BestL7
    {
        get { return _bestL7; }
        set { if (_bestL7 != value) { _bestL7 = value; OnPropertyChanged(nameof(BestL7)); } }
    }
    [Display(ShortName = "Best L8", Description = "Best Loop time in location 8")]
    public TimeSpan? BestL8
    {
        get { return _bestL8; }
        set { if (_bestL8 != value) { _bestL8 = value; OnPropertyChanged(nameof(BestL8)); } }
    }
    [Display(ShortName = "Best L9", Description = "Best Loop time in location 9")]
    public TimeSpan? BestL9
    {
        get { return _bestL9; }
        set { if (_bestL9 != value) { _bestL9 = value; OnPropertyChanged(nameof(BestL9)); } }
    }
    [Display(ShortName = "Best L10", Description = "Best Loop time in location 10")]
    public TimeSpan? BestL10
    {
        get { return _bestL10; }
        // The BestLn setters compare before writing. That lets the BestCarLoopArray setter pass
        // all 49 slots on every call while only changed bests raise notifications.
        set { if (_bestL10 != value) { _bestL10 = value; OnPropertyChanged(nameof(BestL10)); } }
    }
    [Display(ShortName = "Best L11", Description = "Best Loop time in location 11")]
    public TimeSpan? BestL11
    {
        get { return _bestL11; }
        set { if (_bestL11 != value) { _bestL11 = value; OnPropertyChanged(nameof(BestL11)); } }
    }
    [Display(ShortName = "Best L12", Description = "Best Loop time in location 12")]
    public TimeSpan? BestL12
    {
        get { return _bestL12; }
        set { if (_bestL12 != value) { _bestL12 = value; OnPropertyChanged(nameof(BestL12)); } }
    }
    [Display(ShortName = "Best L13", Description = "Best Loop time in location 13")]
    public TimeSpan? BestL13
    {
        get { return _bestL13; }
        set { if (_bestL13 != value) { _bestL13 = value; OnPropertyChanged(nameof(BestL13)); } }
    }
    [Display(ShortName = "Best L14", Description = "Best Loop time in location 14")]
    public TimeSpan? BestL14
    {
        get { return _bestL14; }
        set { if (_bestL14 != value) { _bestL14 = value; OnPropertyChanged(nameof(BestL14)); } }
    }
    [Display(ShortName = "Best L15", Description = "Best Loop time in location 15")]
    public TimeSpan? BestL15
    {
        get { return _bestL15; }
        set { if (_bestL15 != value) { _bestL15 = value; OnPropertyChanged(nameof(BestL15)); } }
    }
    [Display(ShortName = "Best L16", Description = "Best Loop time in location 16")]
    public TimeSpan? BestL16
    {
        get { return _bestL16; }
        set { if (_bestL16 != value) { _bestL16 = value; OnPropertyChanged(nameof(BestL16)); } }
    }
    [Display(ShortName = "Best L17", Description = "Best Loop time in location 17")]
    public TimeSpan? BestL17
    {
        get { return _bestL17; }
        set { if (_bestL17 != value) { _bestL17 = value; OnPropertyChanged(nameof(BestL17)); } }
    }
    [Display(ShortName = "Best L18", Description = "Best Loop time in location 18")]
    public TimeSpan? BestL18
    {
        get { return _bestL18; }
        set { if (_bestL18 != value) { _bestL18 = value; OnPropertyChanged(nameof(BestL18)); } }
    }
    [Display(ShortName = "Best L19", Description = "Best Loop time in location 19")]
    public TimeSpan? BestL19
    {
        get { return _bestL19; }
        set { if (_bestL19 != value) { _bestL19 = value; OnPropertyChanged(nameof(BestL19)); } }
    }
    [Display(ShortName = "Best L20", Description = "Best Loop time in location 20")]
    public TimeSpan? BestL20
    {
        get { return _bestL20; }
        set { if (_bestL20 != value) { _bestL20 = value; OnPropertyChanged(nameof(BestL20)); } }
    }
    [Display(ShortName = "Best L21", Description = "Best Loop time in location 21")]
    public TimeSpan? BestL21
    {
        get { return _bestL21; }
        set { if (_bestL21 != value) { _bestL21 = value; OnPropertyChanged(nameof(BestL21)); } }
    }
    [Display(ShortName = "Best L22", Description = "Best Loop time in location 22")]
    public TimeSpan? BestL22
    {
        get { return _bestL22; }
        set { if (_bestL22 != value) { _bestL22 = value; OnPropertyChanged(nameof(BestL22)); } }
    }
    [Display(ShortName = "Best L23", Description = "Best Loop time in location 23")]
    public TimeSpan? BestL23
    {
        get { return _bestL23; }
        set { if (_bestL23 != value) { _bestL23 = value; OnPropertyChanged(nameof(BestL23)); } }
    }
    [Display(ShortName = "Best L24", Description = "Best Loop time in location 24")]
    public TimeSpan? BestL24
    {
        get { return _bestL24; }
        set { if (_bestL24 != value) { _bestL24 = value; OnPropertyChanged(nameof(BestL24)); } }
    }
    [Display(ShortName = "Best L25", Description = "Best Loop time in location 25")]
    public TimeSpan? BestL25
    {
        get { return _bestL25; }
        set { if (_bestL25 != value) { _bestL25 = value; OnPropertyChanged(nameof(BestL25)); } }
    }
    [Display(ShortName = "Best L26", Description = "Best Loop time in location 26")]
    public TimeSpan? BestL26
    {
        get { return _bestL26; }
        set { if (_bestL26 != value) { _bestL26 = value; OnPropertyChanged(nameof(BestL26)); } }
    }
    [Display(ShortName = "Best L27", Description = "Best Loop time in location 27")]
    public TimeSpan? BestL27
    {
        get { return _bestL27; }
        set { if (_bestL27 != value) { _bestL27 = value; OnPropertyChanged(nameof(BestL27)); } }
    }
    [Display(ShortName = "Best L28", Description = "Best Loop time in location 28")]
    public TimeSpan? BestL28
    {
        get { return _bestL28; }
        set { if (_bestL28 != value) { _bestL28 = value; OnPropertyChanged(nameof(BestL28)); } }
    }
    [Display(ShortName = "Best L29", Description = "Best Loop time in location 29")]
    public TimeSpan? BestL29
    {
        get { return _bestL29; }
        set { if (_bestL29 != value) { _bestL29 = value; OnPropertyChanged(nameof(BestL29)); } }
    }
    [Display(ShortName = "Best L30", Description = "Best Loop time in location 30")]
    public TimeSpan? BestL30
    {
        get { return _bestL30; }
        set { if (_bestL30 != value) { _bestL30 = value; OnPropertyChanged(nameof(BestL30)); } }
    }
    [Display(ShortName = "Best L31", Description = "Best Loop time in location 31")]
    public TimeSpan? BestL31
    {
        get { return _bestL31; }
        set { if (_bestL31 != value) { _bestL31 = value; OnPropertyChanged(nameof(BestL31)); } }
    }
    [Display(ShortName = "Best L32", Description = "Best Loop time in location 32")]
    public TimeSpan? BestL32
    {
        get { return _bestL32; }
        set { if (_bestL32 != value) { _bestL32 = value; OnPropertyChanged(nameof(BestL32)); } }
    }
    [Display(ShortName = "Best L33", Description = "Best Loop time in location 33")]
    public TimeSpan? BestL33
    {
        get { return _bestL33; }
        set { if (_bestL33 != value) { _bestL33 = value; OnPropertyChanged(nameof(BestL33)); } }
    }
    [Display(ShortName = "Best L34", Description = "Best Loop time in location 34")]
    public TimeSpan? BestL34
    {
        get { return _bestL34; }
        set { if (_bestL34 != value) { _bestL34 = value; OnPropertyChanged(nameof(BestL34)); } }
    }
    [Display(ShortName = "Best L35", Description = "Best Loop time in location 35")]
    public TimeSpan? BestL35
    {
        get { return _bestL35; }
        set { if (_bestL35 != value) { _bestL35 = value; OnPropertyChanged(nameof(BestL35)); } }
    }
    [Display(ShortName = "Best L36", Description = "Best Loop time in location 36")]
    public TimeSpan? BestL36
    {
        get { return _bestL36; }
        set { if (_bestL36 != value) { _bestL36 = value; OnPropertyChanged(nameof(BestL36)); } }
    }
    [Display(ShortName = "Best L37", Description = "Best Loop time in location 37")]
    public TimeSpan? BestL37
    {
        get { return _bestL37; }
        set { if (_bestL37 != value) { _bestL37 = value; OnPropertyChanged(nameof(BestL37)); } }
    }
    [Display(ShortName = "Best L38", Description = "Best Loop time in location 38")]
    public TimeSpan? BestL38
    {
        get { return _bestL38; }
        set { if (_bestL38 != value) { _bestL38 = value; OnPropertyChanged(nameof(BestL38)); } }
    }
    [Display(ShortName = "Best L39", Description = "Best Loop time in location 39")]
    public TimeSpan? BestL39
    {
        get { return _bestL39; }
        set { if (_bestL39 != value) { _bestL39 = value; OnPropertyChanged(nameof(BestL39)); } }
    }
    [Display(ShortName = "Best L40", Description = "Best Loop time in location 40")]
    public TimeSpan? BestL40
    {
        get { return _bestL40; }
        set { if (_bestL40 != value) { _bestL40 = value; OnPropertyChanged(nameof(BestL40)); } }
    }
    [Display(ShortName = "Best L41", Description = "Best Loop time in location 41")]
    public TimeSpan? BestL41
    {
        get { return _bestL41; }
        set { if (_bestL41 != value) { _bestL41 = value; OnPropertyChanged(nameof(BestL41)); } }
    }
    [Display(ShortName = "Best L42", Description = "Best Loop time in location 42")]
    public TimeSpan? BestL42
    {
        get { return _bestL42; }
        set { if (_bestL42 != value) { _bestL42 = value; OnPropertyChanged(nameof(BestL42)); } }
    }
    [Display(ShortName = "Best L43", Description = "Best Loop time in location 43")]
    public TimeSpan? BestL43
    {
        get { return _bestL43; }
        set { if (_bestL43 != value) { _bestL43 = value; OnPropertyChanged(nameof(BestL43)); } }
    }
    [Display(ShortName = "Best L44", Description = "Best Loop time in location 44")]
    public TimeSpan? BestL44
    {
        get { return _bestL44; }
        set { if (_bestL44 != value) { _bestL44 = value; OnPropertyChanged(nameof(BestL44)); } }
    }
    [Display(ShortName = "Best L45", Description = "Best Loop time in location 45")]
    public TimeSpan? BestL45
    {
        get { return _bestL45; }
        set { if (_bestL45 != value) { _bestL45 = value; OnPropertyChanged(nameof(BestL45)); } }
    }
    [Display(ShortName = "Best L46", Description = "Best Loop time in location 46")]
    public TimeSpan? BestL46
    {
        get { return _bestL46; }
        set { if (_bestL46 != value) { _bestL46 = value; OnPropertyChanged(nameof(BestL46)); } }
    }
    [Display(ShortName = "Best L47", Description = "Best Loop time in location 47")]
    public TimeSpan? BestL47
    {
        get { return _bestL47; }
        set { if (_bestL47 != value) { _bestL47 = value; OnPropertyChanged(nameof(BestL47)); } }
    }
    [Display(ShortName = "Best L48", Description = "Best Loop time in location 48")]
    public TimeSpan? BestL48
    {
        get { return _bestL48; }
        set { if (_bestL48 != value) { _bestL48 = value; OnPropertyChanged(nameof(BestL48)); } }
    }
    [Display(ShortName = "Best L49", Description = "Best Loop time in location 49")]
    public TimeSpan? BestL49
    {
        get { return _bestL49; }
        // Nullable TimeSpan equality compares ticks. Setting 1:23.400 over 1:23.400 raises
        // nothing, while 1:23.400 over 1:23.401 raises BestL49.
        set { if (_bestL49 != value) { _bestL49 = value; OnPropertyChanged(nameof(BestL49)); } }
    }

    /// <summary>
    /// This property is hidden from generated columns because it is an array. Grids show the
    /// per-loop BestLn properties instead.
    /// </summary>
    [Display(AutoGenerateField = false)]
    public TimeSpan?[] BestCarLoopArray
    {
        // A new array is built on every read, so writing into the returned array changes nothing
        // here. Position k holds the best for loop k+1. Callers must assign the array back through
        // this setter for changes to take effect.
        get { return new TimeSpan?[49] { _bestL1, _bestL2, _bestL3, _bestL4, _bestL5, _bestL6, _bestL7, _bestL8, _bestL9, _bestL10, _bestL11, _bestL12, _bestL13, _bestL14, _bestL15, _bestL16, _bestL17, _bestL18, _bestL19, _bestL20, _bestL21, _bestL22, _bestL23, _bestL24, _bestL25, _bestL26, _bestL27, _bestL28, _bestL29, _bestL30, _bestL31, _bestL32, _bestL33, _bestL34, _bestL35, _bestL36, _bestL37, _bestL38, _bestL39, _bestL40, _bestL41, _bestL42, _bestL43, _bestL44, _bestL45, _bestL46, _bestL47, _bestL48, _bestL49 }; }
        // Assigning a non-null array stores all 49 bests and recomputes each best-car flag;
        // assigning null clears the bests instead. A caller can read the property and assign the
        // result straight back. That rewrites equal bests, which raises no BestLn notification,
        // but it still recomputes the flags against the current loop times.
        set
        {
            // Null is the only input that takes the clearing branch. An array of 49 nulls goes
            // through the comparison loop instead, and each flag ends up true exactly where the
            // current loop time is also null.
            if (value != null)
            {
                // The flag tracks whether any best-car flag flipped in this pass.
                // IsBestCarLoopArray is then raised once for the whole array rather than 49 times.
                // The individual BestLn notifications are still raised inside SetBestLoopTime for
                // each changed slot.
                bool changed = false;
                // Indexing value[i] up to 48 requires the array to hold at least 49 elements. A
                // shorter array throws IndexOutOfRangeException after the earlier slots have
                // already been written. Elements past 48 are ignored.
                for (int i = 0; i < 49; i++)
                {
                    // Index i runs from 0 to 48, so TimeType.L1 + i covers the values 151 to 199. A value
                    // there that is not a LoopN case in the switch makes SetBestLoopTime write
                    // nothing and GetLoopTime return null. The order of steps matters: the best is
                    // stored first, then the current time for the same slot is read back for the
                    // comparison.
                    SetBestLoopTime(TimeType.L1 + i, value[i]);
                    // The comparison uses lifted nullable equality, so two nulls count as equal. A
                    // loop with no current time and no best is flagged as best. For example, null
                    // == null gives true, while 1:23.4 == null gives false.
                    if (value[i] == GetLoopTime(TimeType.L1 + i))
                    {
                        // The flag is written only when it flips, so changed stays false when each
                        // flag already had the right value. For example, loop 5 with current
                        // 1:23.4 and best 1:23.4, already flagged true, leaves changed untouched.
                        if (_isBestCarLoopArray[i] != true)
                        {
                            _isBestCarLoopArray[i] = true;
                            changed = true;
                        }
                    }
                    else
                    {
                        // A best that differs from the current time in either direction clears the
                        // flag, because only equality is tested, not which value is smaller. Best
                        // 1:23.4 with current 1:25.0 clears it, and so does best 1:23.4 with no
                        // current time.
                        if (_isBestCarLoopArray[i] != false)
                        {
                            _isBestCarLoopArray[i] = false;
                            changed = true;
                        }
                    }
                }
                // The flag array is changed in place, so this notification is the only signal that
                // its contents moved. The reference returned by IsBestCarLoopArray is the same
                // before and after.
                if (changed)
                {
                    OnPropertyChanged(nameof(IsBestCarLoopArray));
                }
            }
            else
            {
                // Each slot is cleared through its setter. Only slots that held a best raise
                // BestLn; slots already null stay silent.
                BestL1 = null;
                BestL2 = null;
                BestL3 = null;
                BestL4 = null;
                BestL5 = null;
                BestL6 = null;
                BestL7 = null;
                BestL8 = null;
                BestL9 = null;
                BestL10 = null;
                BestL11 = null;
                BestL12 = null;
                BestL13 = null;
                BestL14 = null;
                BestL15 = null;
                BestL16 = null;
                BestL17 = null;
                BestL18 = null;
                BestL19 = null;
                BestL20 = null;
                BestL21 = null;
                BestL22 = null;
                BestL23 = null;
                BestL24 = null;
                BestL25 = null;
                BestL26 = null;
                BestL27 = null;
                BestL28 = null;
                BestL29 = null;
                BestL30 = null;
                BestL31 = null;
                BestL32 = null;
                BestL33 = null;
                BestL34 = null;
                BestL35 = null;
                BestL36 = null;
                BestL37 = null;
                BestL38 = null;
                BestL39 = null;
                BestL40 = null;
                BestL41 = null;
                BestL42 = null;
                BestL43 = null;
                BestL44 = null;
                BestL45 = null;
                BestL46 = null;
                BestL47 = null;
                BestL48 = null;
                BestL49 = null;
                // In this branch IsBestCarLoopArray is raised whether or not anything changed,
                // unlike the non-null branch. The flag elements are left as they were before the
                // call.
                OnPropertyChanged(nameof(IsBestCarLoopArray));
            }
        }
    }
    /// <summary>
    /// There is no setter, so the flags can be recomputed only through BestCarLoopArray. The
    /// returned array is the live field, and writing an element through it changes the flag without
    /// any notification.
    /// </summary>
    [Display(AutoGenerateField = false)]
    public bool[] IsBestCarLoopArray { get { return _isBestCarLoopArray; } }
    /// <summary>
    /// Unlike BestCarLoopArray, this property keeps its own stored array rather than mapping onto
    /// per-loop properties. The overall bests have no per-loop properties and are reachable only
    /// through this array.
    /// </summary>
    [Display(AutoGenerateField = false)]
    public TimeSpan?[] BestOverallLoopArray
    {
        // The getter returns the live internal array, so writes through it change the stored
        // overall bests without any notification.
        get { return _bestOverallLoopArray; }
        // Passing back the very array returned by the getter compares each slot with itself and
        // finds no difference, so nothing changes and nothing is raised. To update the overall
        // bests, a caller must pass a separate array.
        set
        {
            // As with the car bests, null selects the clearing branch. An array of 49 nulls
            // instead goes slot by slot and touches only slots whose stored overall best was not
            // null.
            if (value != null)
            {
                // changed records whether any stored overall best moved. A flag flip alone cannot
                // set it, because flags are updated only inside a slot whose best already changed.
                bool changed = false;
                // As in BestCarLoopArray, value must hold at least 49 elements, and a shorter
                // array throws part-way through. The incoming values are copied into the existing
                // array, so the caller's array is not kept and later edits to it have no effect
                // here.
                for (int i = 0; i < 49; i++)
                {
                    // A slot is only processed when its overall best differs from the stored one,
                    // using nullable equality. An unchanged slot therefore keeps its existing
                    // best-overall flag. That flag stays as it is even if the car best or the
                    // current time for that loop has moved since it was set.
                    if (_bestOverallLoopArray[i] != value[i])
                    {
                        // Values are copied into the existing array rather than replacing it. So
                        // _bestOverallLoopArray keeps its length of 49, and the getter keeps
                        // returning the same array.
                        _bestOverallLoopArray[i] = value[i];
                        changed = true;
                        // The best-overall flag compares the overall best with this lap's current
                        // time for the loop. Both null counts as a match.
                        // For example, an overall best of 1:23.4 and a loop time of 1:23.4 set the
                        // flag; a loop time of 1:23.5 clears it.
                        TimeSpan? val = GetLoopTime(TimeType.L1 + i);
                        // The flag is written only when it differs from the new result. For
                        // example, the stored overall best moves from 1:23.0 to 1:22.8 while the
                        // current time is 1:23.5. The flag was false and stays false, so nothing
                        // is written, though changed is already true.
                        if (_isBestOverallLoopArray[i] != (value[i] == val))
                        {
                            _isBestOverallLoopArray[i] = value[i] == val;
                        }
                    }
                }
                // Both notifications go out together only when at least one slot changed, so an
                // identical array raises nothing.
                if (changed)
                {
                    // IsBestOverallLoopArray is raised whenever any overall best changed, whether
                    // or not a flag flipped. Listeners may therefore see it with unchanged flag
                    // contents.
                    OnPropertyChanged(nameof(IsBestOverallLoopArray));
                    OnPropertyChanged(nameof(BestOverallLoopArray));
                }
            }
            else
            {
                // The loop uses the array's own length. Here that is always 49, because the field
                // is only ever written element by element.
                for (int j = 0; j < _bestOverallLoopArray.Length; j++)
                {
                    _bestOverallLoopArray[j] = null;
                }
                // In the clearing branch both notifications go out even if each slot was already
                // null. The best-overall flags keep whatever values they had.
                OnPropertyChanged(nameof(IsBestOverallLoopArray));
                OnPropertyChanged(nameof(BestOverallLoopArray));
            }
        }
    }
    /// <summary>
    /// This is the only flag-array property whose setter neither compares nor notifies.
    /// IsBestCarLoopArray has no setter, and the two improved arrays compare with ArraysEqual
    /// first.
    /// </summary>
    [Display(AutoGenerateField = false)]
    public bool[] IsBestOverallLoopArray
    {
        // The getter hands out the live array, which the BestOverallLoopArray setter updates in
        // place. A caller holding this reference sees flag changes as they are written.
        get { return _isBestOverallLoopArray; }
        // Assigning replaces the array reference without a change notification and without
        // checking the length. A null or shorter array here breaks the indexing in the
        // BestOverallLoopArray setter.
        set { _isBestOverallLoopArray = value; }
    }

    /// <summary>
    /// The value is derived from L1 on each read, with nothing cached. TotalSeconds keeps the
    /// fraction, so 1:23.4 gives 83.4, and a null L1 gives null. Its notification comes only from
    /// the L1 setter.
    /// </summary>
    [Display(ShortName = "L1", Description = "Loop time in location 1")]
    public double? L1Seconds { get { return L1?.TotalSeconds; } }
    [Display(ShortName = "L2", Description = "Loop time in location 2")]
    public double? L2Seconds { get { return L2?.TotalSeconds; } }
    [Display(ShortName = "L3", Description = "Loop time in location 3")]
    public double? L3Seconds { get { return L3?.TotalSeconds; } }
    [Display(ShortName = "L4", Description = "Loop time in location 4")]
    public double? L4Seconds { get { return L4?.TotalSeconds; } }
    [Display(ShortName = "L5", Description = "Loop time in location 5")]
    public double? L5Seconds { get { return L5?.TotalSeconds; } }
    [Display(ShortName = "L6", Description = "Loop time in location 6")]
    public double? L6Seconds { get { return L6?.TotalSeconds; } }
    [Display(ShortName = "L7", Description = "Loop time in location 7")]
    public double? L7Seconds { get { return L7?.TotalSeconds; } }
    [Display(ShortName = "L8", Description = "Loop time in location 8")]
    public double? L8Seconds { get { return L8?.TotalSeconds; } }
    [Display(ShortName = "L9", Description = "Loop time in location 9")]
    public double? L9Seconds { get { return L9?.TotalSeconds; } }
    [Display(ShortName = "L10", Description = "Loop time in location 10")]
    public double? L10Seconds { get { return L10?.TotalSeconds; } }
    [Display(ShortName = "L11", Description = "Loop time in location 11")]
    public double? L11Seconds { get { return L11?.TotalSeconds; } }
    [Display(ShortName = "L12", Description = "Loop time in location 12")]
    public double? L12Seconds { get { return L12?.TotalSeconds; } }
    [Display(ShortName = "L13", Description = "Loop time in location 13")]
    public double? L13Seconds { get { return L13?.TotalSeconds; } }
    [Display(ShortName = "L14", Description = "Loop time in location 14")]
    public double? L14Seconds { get { return L14?.TotalSeconds; } }
    [Display(ShortName = "L15", Description = "Loop time in location 15")]
    public double? L15Seconds { get { return L15?.TotalSeconds; } }
    [Display(ShortName = "L16", Description = "Loop time in location 16")]
    public double? L16Seconds { get { return L16?.TotalSeconds; } }
    [Display(ShortName = "L17", Description = "Loop time in location 17")]
    public double? L17Seconds { get { return L17?.TotalSeconds; } }
    [Display(ShortName = "L18", Description = "Loop time in location 18")]
    public double? L18Seconds { get { return L18?.TotalSeconds; } }
    [Display(ShortName = "L19", Description = "Loop time in location 19")]
    public double? L19Seconds { get { return L19?.TotalSeconds; } }
    [Display(ShortName = "L20", Description = "Loop time in location 20")]
    public double? L20Seconds { get { return L20?.TotalSeconds; } }
    [Display(ShortName = "L21", Description = "Loop time in location 21")]
    public double? L21Seconds { get { return L21?.TotalSeconds; } }
    [Display(ShortName = "L22", Description = "Loop time in location 22")]
    public double? L22Seconds { get { return L22?.TotalSeconds; } }
    [Display(ShortName = "L23", Description = "Loop time in location 23")]
    public double? L23Seconds { get { return L23?.TotalSeconds; } }
    [Display(ShortName = "L24", Description = "Loop time in location 24")]
    public double? L24Seconds { get { return L24?.TotalSeconds; } }
    [Display(ShortName = "L25", Description = "Loop time in location 25")]
    public double? L25Seconds { get { return L25?.TotalSeconds; } }
    [Display(ShortName = "L26", Description = "Loop time in location 26")]
    public double? L26Seconds { get { return L26?.TotalSeconds; } }
    [Display(ShortName = "L27", Description = "Loop time in location 27")]
    public double? L27Seconds { get { return L27?.TotalSeconds; } }
    [Display(ShortName = "L28", Description = "Loop time in location 28")]
    public double? L28Seconds { get { return L28?.TotalSeconds; } }
    [Display(ShortName = "L29", Description = "Loop time in location 29")]
    public double? L29Seconds { get { return L29?.TotalSeconds; } }
    [Display(ShortName = "L30", Description = "Loop time in location 30")]
    public double? L30Seconds { get { return L30?.TotalSeconds; } }
    [Display(ShortName = "L31", Description = "Loop time in location 31")]
    public double? L31Seconds { get { return L31?.TotalSeconds; } }
    [Display(ShortName = "L32", Description = "Loop time in location 32")]
    public double? L32Seconds { get { return L32?.TotalSeconds; } }
    [Display(ShortName = "L33", Description = "Loop time in location 33")]
    public double? L33Seconds { get { return L33?.TotalSeconds; } }
    [Display(ShortName = "L34", Description = "Loop time in location 34")]
    public double? L34Seconds { get { return L34?.TotalSeconds; } }
    [Display(ShortName = "L35", Description = "Loop time in location 35")]
    public double? L35Seconds { get { return L35?.TotalSeconds; } }
    [Display(ShortName = "L36", Description = "Loop time in location 36")]
    public double? L36Seconds { get { return L36?.TotalSeconds; } }
    [Display(ShortName = "L37", Description = "Loop time in location 37")]
    public double? L37Seconds { get { return L37?.TotalSeconds; } }
    [Display(ShortName = "L38", Description = "Loop time in location 38")]
    public double? L38Seconds { get { return L38?.TotalSeconds; } }
    [Display(ShortName = "L39", Description = "Loop time in location 39")]
    public double? L39Seconds { get { return L39?.TotalSeconds; } }
    [Display(ShortName = "L40", Description = "Loop time in location 40")]
    public double? L40Seconds { get { return L40?.TotalSeconds; } }
    [Display(ShortName = "L41", Description = "Loop time in location 41")]
    public double? L41Seconds { get { return L41?.TotalSeconds; } }
    [Display(ShortName = "L42", Description = "Loop time in location 42")]
    public double? L42Seconds { get { return L42?.TotalSeconds; } }
    [Display(ShortName = "L43", Description = "Loop time in location 43")]
    public double? L43Seconds { get { return L43?.TotalSeconds; } }
    [Display(ShortName = "L44", Description = "Loop time in location 44")]
    public double? L44Seconds { get { return L44?.TotalSeconds; } }
    [Display(ShortName = "L45", Description = "Loop time in location 45")]
    public double? L45Seconds { get { return L45?.TotalSeconds; } }
    [Display(ShortName = "L46", Description = "Loop time in location 46")]
    public double? L46Seconds { get { return L46?.TotalSeconds; } }
    [Display(ShortName = "L47", Description = "Loop time in location 47")]
    public double? L47Seconds { get { return L47?.TotalSeconds; } }
    [Display(ShortName = "L48", Description = "Loop time in location 48")]
    public double? L48Seconds { get { return L48?.TotalSeconds; } }
    /// <summary>
    /// The same pattern holds through L49Seconds. These properties are read-only, so a binding
    /// cannot write a loop time back through a seconds column.
    /// </summary>
    [Display(ShortName = "L49", Description = "Loop time in location 49")]
    public double? L49Seconds { get { return L49?.TotalSeconds; } }

    /// <summary>
    /// Like the other array properties, this one is hidden from generated columns. Its contents
    /// come wholly from the caller, since no method here computes improvement.
    /// </summary>
    [Display(AutoGenerateField = false)]
    public bool[] IsImprovedCarLoopArray
    {
        // The getter returns the stored reference itself; after an assignment, that is the
        // caller's array.
        get { return _isImprovedCarLoopArray; }
        // Assignment notifies only when ArraysEqual reports a difference. The caller's array is
        // stored by reference, so later edits the caller makes to it show through here without a
        // notification.
        set { if (!ArrayHelper.ArraysEqual(_isImprovedCarLoopArray, value)) { _isImprovedCarLoopArray = value; OnPropertyChanged(nameof(IsImprovedCarLoopArray)); } }
    }

    /// <summary>
    /// This property mirrors IsImprovedCarLoopArray for overall improvement. The two arrays are
    /// independent, and either can be assigned without touching the other.
    /// </summary>
    [Display(AutoGenerateField = false)]
    public bool[] IsImprovedOverallLoopArray
    {
        get { return _isImprovedOverallLoopArray; }
        // Assignment notifies only when ArraysEqual reports a difference. The caller's array is
        // stored by reference, so later edits the caller makes to it show through here without a
        // notification.
        set { if (!ArrayHelper.ArraysEqual(_isImprovedOverallLoopArray, value)) { _isImprovedOverallLoopArray = value; OnPropertyChanged(nameof(IsImprovedOverallLoopArray)); } }
    }

    #endregion

    #region Methods

    /// <summary>
    /// A null or empty name is ignored. Under the INotifyPropertyChanged convention an empty name
    /// means all properties changed, so a full refresh cannot be triggered through this method.
    /// </summary>
    public void NotifyPropertyChanged(string propName)
    {
        // This guard is what blocks the all-properties refresh described above. Removing it would
        // let an empty name trigger a refresh of every binding.
        if (!string.IsNullOrEmpty(propName))
        {
            // Any non-empty string is forwarded as given. It is not checked against this class's
            // property names, so a name that matches no property still raises a notification.
            OnPropertyChanged(propName);
        }
    }

    /// <summary>
    /// Only the current loop times are cleared. Bests, overall bests and all flag arrays keep their
    /// values. Each loop that held a time raises both its Ln and LnSeconds notifications.
    /// </summary>
    public void ResetLoops()
    {
        // Each null goes through the Ln setter, so a fully populated lap raises 98 notifications,
        // two per loop, while loops already null raise none. The flags are not recomputed. A loop
        // still flagged as best keeps that flag with no time behind it until a best array is
        // assigned again.
        L1 = null;
        L2 = null;
        L3 = null;
        L4 = null;
        L5 = null;
        L6 = null;
        L7 = null;
        L8 = null;
        L9 = null;
        L10 = null;
        L11 = null;
        L12 = null;
        L13 = null;
        L14 = null;
        L15 = null;
        L16 = null;
        L17 = null;
        L18 = null;
        L19 = null;
        L20 = null;
        L21 = null;
        L22 = null;
        L23 = null;
        L24 = null;
        L25 = null;
        L26 = null;
        L27 = null;
        L28 = null;
        L29 = null;
        L30 = null;
        L31 = null;
        L32 = null;
        L33 = null;
        L34 = null;
        L35 = null;
        L36 = null;
        L37 = null;
        L38 = null;
        L39 = null;
        L40 = null;
        L41 = null;
        L42 = null;
        L43 = null;
        L44 = null;
        L45 = null;
        L46 = null;
        L47 = null;
        L48 = null;
        L49 = null;
    }

    /// <summary>
    /// Stores one incoming loop time on this lap, choosing the Ln property from loop.TimeType. Only
    /// current times are set here; no best, overall best or flag is recomputed. The flags therefore
    /// reflect loop times only as of the last array assignment.
    /// </summary>
    public void SetLoopTime(InterTime loop)
    {
        // A null loop is ignored without any change.
        if (loop == null) return;

        try
        {
            // A conversion failure or any setter failure is swallowed by the catch, and the loop
            // time is left unchanged. A null converted time clears the loop, because it is
            // assigned like any other value.
            TimeSpan? loopTime = AtomConverter.DoubleMsToTimeSpan(loop.IntermediaryTime);

            // The switch routes on TimeType alone. IntermediaryTime is converted before the
            // switch, so it is converted even for a TimeType that is then dropped.
            switch (loop.TimeType)
            {
                // Each case assigns through the property rather than the field, which is what
                // raises Ln and LnSeconds. An equal value raises nothing, so a second call with
                // the same InterTime stays silent.
                case TimeType.L1:
                    L1 = loopTime;
                    break;
                case TimeType.L2:
                    L2 = loopTime;
                    break;
                case TimeType.L3:
                    L3 = loopTime;
                    break;
                case TimeType.L4:
                    L4 = loopTime;
                    break;
                // For example, an InterTime with TimeType L5 and a converted time of 1:23.4 sets
                // L5. L5Seconds then reads 83.4, and the other 48 loops are untouched.
                case TimeType.L5:
                    L5 = loopTime;
                    break;
                case TimeType.L6:
                    L6 = loopTime;
                    break;
                case TimeType.L7:
                    L7 = loopTime;
                    break;
                case TimeType.L8:
                    L8 = loopTime;
                    break;
                case TimeType.L9:
                    L9 = loopTime;
                    break;
                case TimeType.L10:
                    L10 = loopTime;
                    break;
                case TimeType.L11:
                    L11 = loopTime;
                    break;
                case TimeType.L12:
                    L12 = loopTime;
                    break;
                case TimeType.L13:
                    L13 = loopTime;
                    break;
                case TimeType.L14:
                    L14 = loopTime;
                    break;
                case TimeType.L15:
                    L15 = loopTime;
                    break;
                case TimeType.L16:
                    L16 = loopTime;
                    break;
                case TimeType.L17:
                    L17 = loopTime;
                    break;
                case TimeType.L18:
                    L18 = loopTime;
                    break;
                case TimeType.L19:
                    L19 = loopTime;
                    break;
                case TimeType.L20:
                    L20 = loopTime;
                    break;
                case TimeType.L21:
                    L21 = loopTime;
                    break;
                case TimeType.L22:
                    L22 = loopTime;
                    break;
                case TimeType.L23:
                    L23 = loopTime;
                    break;
                case TimeType.L24:
                    L24 = loopTime;
                    break;
                case TimeType.L25:
                    L25 = loopTime;
                    break;
                case TimeType.L26:
                    L26 = loopTime;
                    break;
                case TimeType.L27:
                    L27 = loopTime;
                    break;
                case TimeType.L28:
                    L28 = loopTime;
                    break;
                case TimeType.L29:
                    L29 = loopTime;
                    break;
                case TimeType.L30:
                    L30 = loopTime;
                    break;
                case TimeType.L31:
                    L31 = loopTime;
                    break;
                case TimeType.L32:
                    L32 = loopTime;
                    break;
                case TimeType.L33:
                    L33 = loopTime;
                    break;
                case TimeType.L34:
                    L34 = loopTime;
                    break;
                case TimeType.L35:
                    L35 = loopTime;
                    break;
                case TimeType.L36:
                    L36 = loopTime;
                    break;
                case TimeType.L37:
                    L37 = loopTime;
                    break;
                case TimeType.L38:
                    L38 = loopTime;
                    break;
                case TimeType.L39:
                    L39 = loopTime;
                    break;
                case TimeType.L40:
                    L40 = loopTime;
                    break;
                case TimeType.L41:
                    L41 = loopTime;
                    break;
                case TimeType.L42:
                    L42 = loopTime;
                    break;
                case TimeType.L43:
                    L43 = loopTime;
                    break;
                case TimeType.L44:
                    L44 = loopTime;
                    break;
                case TimeType.L45:
                    L45 = loopTime;
                    break;
                case TimeType.L46:
                    L46 = loopTime;
                    break;
                case TimeType.L47:
                    L47 = loopTime;
                    break;
                case TimeType.L48:
                    L48 = loopTime;
                    break;
                // L49 is the last loop case; any other TimeType falls through to default.
                case TimeType.L49:
                    L49 = loopTime;
                    break;
                // TimeType values that are not loops are dropped without effect, so the same
                // InterTime stream can be fed in without filtering it first.
                default:
                    break;
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// The result is null both for a loop with no time and for a TimeType outside Loop1 to Loop49.
    /// Callers cannot tell those two cases apart.
    /// </summary>
    public TimeSpan? GetLoopTime(TimeType timeType)
    {
        // Each matched case leaves through its return. A TimeType with no case ends the switch and
        // reaches the null return below.
        try
        {
            switch (timeType)
            {
                // Case order has no effect, since each value matches at most one case. The array
                // setters call this with TimeType.L1 + i for i from 0 to 48.
                case TimeType.L1:
                    return L1;
                case TimeType.L2:
                    return L2;
                case TimeType.L3:
                    return L3;
                case TimeType.L4:
                    return L4;
                case TimeType.L5:
                    return L5;
                case TimeType.L6:
                    return L6;
                case TimeType.L7:
                    return L7;
                case TimeType.L8:
                    return L8;
                case TimeType.L9:
                    return L9;
                case TimeType.L10:
                    return L10;
                case TimeType.L11:
                    return L11;
                case TimeType.L12:
                    return L12;
                case TimeType.L13:
                    return L13;
                case TimeType.L14:
                    return L14;
                case TimeType.L15:
                    return L15;
                case TimeType.L16:
                    return L16;
                case TimeType.L17:
                    return L17;
                case TimeType.L18:
                    return L18;
                case TimeType.L19:
                    return L19;
                case TimeType.L20:
                    return L20;
                case TimeType.L21:
                    return L21;
                case TimeType.L22:
                    return L22;
                case TimeType.L23:
                    return L23;
                case TimeType.L24:
                    return L24;
                case TimeType.L25:
                    return L25;
                case TimeType.L26:
                    return L26;
                case TimeType.L27:
                    return L27;
                case TimeType.L28:
                    return L28;
                case TimeType.L29:
                    return L29;
                case TimeType.L30:
                    return L30;
                case TimeType.L31:
                    return L31;
                case TimeType.L32:
                    return L32;
                case TimeType.L33:
                    return L33;
                case TimeType.L34:
                    return L34;
                case TimeType.L35:
                    return L35;
                case TimeType.L36:
                    return L36;
                case TimeType.L37:
                    return L37;
                case TimeType.L38:
                    return L38;
                case TimeType.L39:
                    return L39;
                case TimeType.L40:
                    return L40;
                case TimeType.L41:
                    return L41;
                case TimeType.L42:
                    return L42;
                case TimeType.L43:
                    return L43;
                case TimeType.L44:
                    return L44;
                case TimeType.L45:
                    return L45;
                case TimeType.L46:
                    return L46;
                case TimeType.L47:
                    return L47;
                case TimeType.L48:
                    return L48;
                case TimeType.L49:
                    return L49;
            }
        }
        catch (Exception)
        {
        }
        // Control reaches this line for any unmatched TimeType and after a caught exception. Both
        // give the same null as a loop with no time.
        return null;
    }

    /// <summary>
    /// The result is null both for a loop with no best and for a TimeType outside Loop1 to Loop49.
    /// Callers cannot tell those two cases apart.
    /// </summary>
    public TimeSpan? GetBestLoopTime(TimeType timeType)
    {
        // This method mirrors GetLoopTime case for case but reads the BestLn properties. Pairing
        // the two compares a loop's current time with its best.
        try
        {
            switch (timeType)
            {
                case TimeType.L1:
                    return BestL1;
                case TimeType.L2:
                    return BestL2;
                case TimeType.L3:
                    return BestL3;
                case TimeType.L4:
                    return BestL4;
                case TimeType.L5:
                    return BestL5;
                case TimeType.L6:
                    return BestL6;
                case TimeType.L7:
                    return BestL7;
                case TimeType.L8:
                    return BestL8;
                case TimeType.L9:
                    return BestL9;
                case TimeType.L10:
                    return BestL10;
                case TimeType.L11:
                    return BestL11;
                case TimeType.L12:
                    return BestL12;
                case TimeType.L13:
                    return BestL13;
                case TimeType.L14:
                    return BestL14;
                case TimeType.L15:
                    return BestL15;
                case TimeType.L16:
                    return BestL16;
                case TimeType.L17:
                    return BestL17;
                case TimeType.L18:
                    return BestL18;
                case TimeType.L19:
                    return BestL19;
                case TimeType.L20:
                    return BestL20;
                case TimeType.L21:
                    return BestL21;
                case TimeType.L22:
                    return BestL22;
                case TimeType.L23:
                    return BestL23;
                case TimeType.L24:
                    return BestL24;
                case TimeType.L25:
                    return BestL25;
                case TimeType.L26:
                    return BestL26;
                case TimeType.L27:
                    return BestL27;
                case TimeType.L28:
                    return BestL28;
                case TimeType.L29:
                    return BestL29;
                case TimeType.L30:
                    return BestL30;
                case TimeType.L31:
                    return BestL31;
                case TimeType.L32:
                    return BestL32;
                case TimeType.L33:
                    return BestL33;
                case TimeType.L34:
                    return BestL34;
                case TimeType.L35:
                    return BestL35;
                case TimeType.L36:
                    return BestL36;
                case TimeType.L37:
                    return BestL37;
                case TimeType.L38:
                    return BestL38;
                case TimeType.L39:
                    return BestL39;
                case TimeType.L40:
                    return BestL40;
                case TimeType.L41:
                    return BestL41;
                case TimeType.L42:
                    return BestL42;
                case TimeType.L43:
                    return BestL43;
                case TimeType.L44:
                    return BestL44;
                case TimeType.L45:
                    return BestL45;
                case TimeType.L46:
                    return BestL46;
                case TimeType.L47:
                    return BestL47;
                case TimeType.L48:
                    return BestL48;
                case TimeType.L49:
                    return BestL49;
            }
        }
        catch (Exception)
        {
        }
        // As above, null means either that no best is stored or that the TimeType has no loop
        // case.
        return null;
    }

    /// <summary>
    /// Writing goes through the BestLn setters, so a change raises that property's notification. An
    /// equal value or a TimeType that is not a loop does nothing. The flags are not touched here.
    /// </summary>
    public void SetBestLoopTime(TimeType timeType, TimeSpan? time)
    {
        // The BestCarLoopArray setter calls this once per slot, 49 times in a row, and compares
        // flags right after each call. Every changed BestLn notification goes out before the
        // single IsBestCarLoopArray notification at the end.
        try
        {
            // Unlike SetLoopTime, this switch has no default case. An unmatched TimeType simply
            // falls out of the switch with nothing written.
            switch (timeType)
            {
                case TimeType.L1:
                    BestL1 = time;
                    break;
                case TimeType.L2:
                    BestL2 = time;
                    break;
                case TimeType.L3:
                    BestL3 = time;
                    break;
                case TimeType.L4:
                    BestL4 = time;
                    break;
                case TimeType.L5:
                    BestL5 = time;
                    break;
                case TimeType.L6:
                    BestL6 = time;
                    break;
                case TimeType.L7:
                    BestL7 = time;
                    break;
                case TimeType.L8:
                    BestL8 = time;
                    break;
                case TimeType.L9:
                    BestL9 = time;
                    break;
                case TimeType.L10:
                    BestL10 = time;
                    break;
                case TimeType.L11:
                    BestL11 = time;
                    break;
                case TimeType.L12:
                    BestL12 = time;
                    break;
                case TimeType.L13:
                    BestL13 = time;
                    break;
                case TimeType.L14:
                    BestL14 = time;
                    break;
                case TimeType.L15:
                    BestL15 = time;
                    break;
                case TimeType.L16:
                    BestL16 = time;
                    break;
                case TimeType.L17:
                    BestL17 = time;
                    break;
                case TimeType.L18:
                    BestL18 = time;
                    break;
                case TimeType.L19:
                    BestL19 = time;
                    break;
                case TimeType.L20:
                    BestL20 = time;
                    break;
                case TimeType.L21:
                    BestL21 = time;
                    break;
                case TimeType.L22:
                    BestL22 = time;
                    break;
                case TimeType.L23:
                    BestL23 = time;
                    break;
                case TimeType.L24:
                    BestL24 = time;
                    break;
                case TimeType.L25:
                    BestL25 = time;
                    break;
                case TimeType.L26:
                    BestL26 = time;
                    break;
                case TimeType.L27:
                    BestL27 = time;
                    break;
                case TimeType.L28:
                    BestL28 = time;
                    break;
                case TimeType.L29:
                    BestL29 = time;
                    break;
                case TimeType.L30:
                    BestL30 = time;
                    break;
                case TimeType.L31:
                    BestL31 = time;
                    break;
                case TimeType.L32:
                    BestL32 = time;
                    break;
                case TimeType.L33:
                    BestL33 = time;
                    break;
                case TimeType.L34:
                    BestL34 = time;
                    break;
                case TimeType.L35:
                    BestL35 = time;
                    break;
                case TimeType.L36:
                    BestL36 = time;
                    break;
                case TimeType.L37:
                    BestL37 = time;
                    break;
                case TimeType.L38:
                    BestL38 = time;
                    break;
                case TimeType.L39:
                    BestL39 = time;
                    break;
                case TimeType.L40:
                    BestL40 = time;
                    break;
                case TimeType.L41:
                    BestL41 = time;
                    break;
                case TimeType.L42:
                    BestL42 = time;
                    break;
                case TimeType.L43:
                    BestL43 = time;
                    break;
                case TimeType.L44:
                    BestL44 = time;
                    break;
                case TimeType.L45:
                    BestL45 = time;
                    break;
                case TimeType.L46:
                    BestL46 = time;
                    break;
                case TimeType.L47:
                    BestL47 = time;
                    break;
                case TimeType.L48:
                    BestL48 = time;
                    break;
                case TimeType.L49:
                    // BestL49 is written for TimeType.L49, which is also L1 + 48, the last value
                    // the array setter passes.
                    BestL49 = time;
                    break;
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Takes car bests from a calculation result and applies them all at once through
    /// BestCarLoopArray. That setter also refreshes the best-car flags against whatever loop times
    /// are stored at that moment. A null result is accepted and changes nothing.
    /// </summary>
    public void SetLoopTimeCalculationResult(CalculationResult? result)
    {
        try
        {
            // The argument true is passed through to the calculation type unchanged. Any exception
            // thrown while building or applying the array is swallowed. Bests already written by
            // then stay written, so the update can end part-way through the 49 slots.
            TimeSpan?[]? bestLoopTimeArray = result?.LoopTimeResult?.GetBestLoopArrayAsTimeSpan(true);
            // The length of the returned array is not checked here; the BestCarLoopArray setter
            // reads indices 0 to 48 from it.
            if (bestLoopTimeArray != null)
            {
                // Only a non-null array reaches the BestCarLoopArray setter, so its clearing
                // branch never runs from here. A missing result or a missing loop result leaves
                // the stored bests and flags as they were.
                BestCarLoopArray = bestLoopTimeArray;
            }
        }
        catch (Exception)
        {
        }
    }
    #endregion

    #region Overrides

    /// <summary>
    /// The result is built only from CarId and LapNumber, so rows from different sessions with the
    /// same car and lap print identically.
    /// </summary>
    public override string ToString()
    {
        // For example, CarId 7 and LapNumber 12 give "Car 7 : Lap 12". A row built with the
        // parameterless constructor prints "Car 0 : Lap 0".
        return $"Car {CarId} : Lap {LapNumber}";
    }
    #endregion
}
