/*
 * Plays a video stream through LibVLC inside the view by giving the player a native child window
 * to draw in. The player is created once, on the first Loaded with a video-player presenter, and
 * only if the presenter names a VLC library directory that initializes; the presenter is told
 * PlayerInitialized either way. SetVideoUri records the stream and swaps the player's media on the
 * UI thread. Play, Pause and Stop do nothing until a player exists, and Dispose releases the
 * player and the current media.
 */
using Atom.Core.Persistence;
using Atom.Media;
using LibVLCSharp.Shared;
using LorroRix.Client.IView.Presenter;
using LorroRix.Client.IView.View;
using LorroRix.Client.ObjectData.PersistenceData;
using LorroRix.Client.View.Base;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using MediaPlayer = LibVLCSharp.Shared.MediaPlayer;

namespace LorroRix.Client.View;

/// <summary>
/// Plays the video stream chosen among the event's streams, with VLC drawing in a window of the view.
/// </summary>
public partial class ViewVideoPlayer : ViewWpfDevExpress, IViewVideoPlayer
{
    private readonly VideoSurface _surface = new();
    private MediaPlayer _player;
    private Media _media;
    private string _uri;

    public ViewVideoPlayer()
    {
        InitializeComponent();
        // The surface gets its native handle once the border is part of a window, and that handle
        // is what the player draws into.
        videoBorder.Child = _surface;
    }

    public string VideoStreamUri => _uri;

    public bool HasVideo => _player != null && _uri != null;

    public void SetVideoUri(string fileName, string name)
    {
        // The uri is kept even before a player exists, so VideoStreamUri and HasVideo reflect the
        // choice; the VLC media itself is built only when a player exists.
        _uri = fileName;
        Dispatcher.Invoke(() =>
        {
            textName.Text = name;
            if (_player == null)
                return;
            // The old media is disposed only after the player holds the new one, so the player
            // never points at a disposed media; a null file name leaves the player without media.
            Media old = _media;
            _media = fileName == null ? null : VideoTools.GetVlcMedia(fileName, FromType.FromLocation);
            _player.Media = _media;
            old?.Dispose();
        });
    }

    /// <summary>
    /// Plays from the given second, or from where it stands when time is negative.
    /// </summary>
    public void Play(double time)
    {
        if (_player == null || _uri == null)
            return;
        _player.Play();
        // Seconds become milliseconds after Play starts: 12.5 gives 12500; a negative time keeps
        // the current position.
        if (time >= 0)
            _player.Time = (long)(time * 1000);
    }

    public void Pause() => _player?.SetPause(true);

    public void Stop() => _player?.Stop();

    public override AtomPersistenceData SaveOptions()
    {
        if (Presenter is not IPresenterVideoPlayer presenter)
            return null;
        return new ViewVideoPlayerPersistenceData { SelectedVideoStream = presenter.VideoStreamId, IsMute = presenter.IsMute };
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            _player?.Dispose();
            _media?.Dispose();
        }
        base.Dispose(disposing);
    }

    private void View_Loaded(object sender, RoutedEventArgs e)
    {
        // Loaded can fire more than once; an existing player is kept rather than replaced.
        if (_player != null || Presenter is not IPresenterVideoPlayer presenter)
            return;
        if (presenter.VlcLibDirectory != null && VideoTools.InitVlc(presenter.VlcLibDirectory))
        {
            _player = VideoTools.GetVlcMediaPlayer();
            // VLC renders into the hosted child window instead of opening a window of its own.
            _player.Hwnd = _surface.Handle;
            _player.Mute = presenter.IsMute;
            _player.Playing += (s, a) => presenter.VideoPlaying();
            _player.EndReached += (s, a) => presenter.VideoEndReached();
        }
        // Called even when VLC could not be loaded, so the presenter always learns that player
        // setup has ended.
        presenter.PlayerInitialized();
    }

    private void checkMute_Click(object sender, RoutedEventArgs e)
    {
        // An indeterminate (null) check state counts as unmuted.
        if (_player != null)
            _player.Mute = checkMute.IsChecked == true;
    }

    /// <summary>
    /// A child window for VLC to draw the video in.
    /// </summary>
    private sealed class VideoSurface : HwndHost
    {
        protected override HandleRef BuildWindowCore(HandleRef hwndParent)
        {
            // A visible child window of the host's parent; zero size is fine because WPF layout
            // sizes and places the hosted window.
            const int WS_CHILD = 0x40000000, WS_VISIBLE = 0x10000000;
            return new HandleRef(this, CreateWindowEx(0, "static", string.Empty, WS_CHILD | WS_VISIBLE, 0, 0, 0, 0, hwndParent.Handle, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero));
        }

        protected override void DestroyWindowCore(HandleRef hwnd) => DestroyWindow(hwnd.Handle);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr CreateWindowEx(int exStyle, string className, string windowName, int style, int x, int y, int width, int height, IntPtr parent, IntPtr menu, IntPtr instance, IntPtr param);

        [DllImport("user32.dll")]
        private static extern bool DestroyWindow(IntPtr hwnd);
    }
}
