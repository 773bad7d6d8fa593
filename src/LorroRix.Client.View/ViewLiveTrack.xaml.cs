/*
 * Thin view over trackControl: the background image is decoded here on the UI thread, while sector
 * and car updates go to the control unchanged.
 */
using LorroRix.Client.IView.View;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.Client.View.Base;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Imaging;

namespace LorroRix.Client.View;

/// <summary>
/// Live map of the track: its image, its sectors and the cars at their current positions.
/// </summary>
public partial class ViewLiveTrack : ViewWpfDevExpress, IViewLiveTrack
{
    public ViewLiveTrack()
    {
        InitializeComponent();
    }

    public void SetImageFond(byte[] image)
    {
        // A null or empty array clears the image; OnLoad reads the whole stream while the frame is
        // created, so the bitmap needs nothing from the stream afterwards.
        Dispatcher.Invoke(() => imageFond.Source = image == null || image.Length == 0 ? null
            : BitmapFrame.Create(new MemoryStream(image), BitmapCreateOptions.None, BitmapCacheOption.OnLoad));
    }

    public void UpdateCarInfos(IEnumerable<MapCarViewModel> carUpdated) => trackControl.UpdateCarInfos(carUpdated);

    public void AddSectors(IEnumerable<MapSectorViewModel> sectors) => trackControl.AddSectors(sectors);

    public void MoveCarAt(IEnumerable<MapCarViewModel> cars) => trackControl.MoveCarAt(cars);
}
