/*
 * Declares the pit board service: preset requests, conversions between presets, their view models
 * and image renderers, the preset ids kept for the last, second-to-last and other laps, selection
 * and brightness settings, and commands sent to the board.
 */
namespace LorroRix.Client.IService.Service;

public interface IServicePitBoard
{
    void AskAllPresets();
    void AskDeletePresets(IEnumerable<long> ids);
    void AskSetPresets(IEnumerable<PitBoardPreset> presets);
    IEnumerable<PitBoardPresetViewModel> GetAllPresetViewModels();
    IEnumerable<PitBoardPreset>? GetAllPresets();
    /// <summary>
    /// Two overloads build a renderer, one from display items and one from element view models;
    /// both may return null.
    /// </summary>
    ImageRenderer? GetImageRendererFromPresetContent(IEnumerable<DisplayItemInformation> items, bool isDesignMode = false);
    ImageRenderer? GetImageRendererFromPresetContent(IEnumerable<PitBoardPresetElementViewModel> items);
    PitBoardPreset? GetPresetFromViewModel(PitBoardPresetViewModel vm);
    IEnumerable<DisplayItemInformation>? GetPresetItemsFromViewModel(IEnumerable<PitBoardPresetElementViewModel> vms);
    PitBoardPresetViewModel? GetPresetViewModel(PitBoardPreset preset);
    long LastLapPitPoardPreset { get; set; }
    long OtherLapsPitPoardPreset { get; set; }
    System.Drawing.Size PitBoardSize { get; }
    long SecondToLastLapPitPoardPreset { get; set; }
    long CurrentPresetId { get; set; }
    bool IsAutoSelect { get; set; }
    bool IsAutoControl { get; set; }
    double? PitBoardBrightness { get; set; }
    string? PitBoardLastError { get; }
    /// <summary>
    /// The four board commands each return a Result, while the Ask requests above return void.
    /// </summary>
    Result SendToPitBoard(long presetId);
    Result ClearPitBoard();
    Result DeployPitBoard();
    Result RetractPitBoard();
}
