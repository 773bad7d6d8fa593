/*
 * Plays several audio streams with libVLC and shows them as rows of a DevExpress chart, one player
 * per presenter audio graph item. The presenter drives it through the public calls, which marshal
 * onto the view dispatcher. Play and Stop then wait for libVLC state changes on pool threads.
 * EndReached reports each finished stream to the presenter once per playback, tracked in a shared
 * set that Play clears for its player. The Y axis gives each stream one unit, and its visible span
 * is recomputed from the diagram height whenever the ranges or size change.
 */
using Atom.Core.Persistence;
using Atom.Media;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Charts;
using LibVLCSharp.Shared;
using LorroRix.Client.IView.Presenter;
using LorroRix.Client.IView.View;
using LorroRix.Client.ObjectData.Entities;
using LorroRix.Client.ObjectData.PersistenceData;
using LorroRix.Client.View.Base;
using LorroRix.StaticData;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MediaPlayer = LibVLCSharp.Shared.MediaPlayer;
using Range = DevExpress.Xpf.Charts.Range;

namespace LorroRix.Client.View
{
	/// <summary>
	/// Interaction logic for ViewAudioPlayer.xaml
	/// </summary>
	public partial class ViewAudioPlayer : ViewWpfDevExpress, IViewAudioPlayer
	{
		/// <summary>
		/// Position in this list is the stream index the presenter passes in and gets back from
		/// StreamEndReached; DoInitializeVlc keeps its count equal to
		/// presenter.AudioGraphItems.Count.
		/// </summary>
		private readonly List<MediaPlayer> _MediaPlayers = new();
		/// <summary>
		/// Players whose end was already reported; locked on itself because Play removes entries on
		/// pool threads while EndReached adds them from player events.
		/// </summary>
		private readonly HashSet<MediaPlayer> _EndReportedPlayers = new();

		public ViewAudioPlayer()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Thickness 5 marks an audible stream; the inactive style is thickness 2 with dash 2, gap
		/// 3.
		/// </summary>
		private static readonly LineStyle _ActiveLineStyle = new(5);
		private static readonly LineStyle _InactiveLineStyle = new(2) { DashStyle = new DashStyle([2, 3], 0) };

		#region Presenter calls

		public void BeginDataUpdate()
		{
			Dispatcher.Invoke(DoBeginDataUpdate);
		}
		public void EndDataUpdate()
		{
			Dispatcher.Invoke(DoEndDataUpdate);
		}

		public void InitializeVlc()
		{
			ViewDispatcher.Invoke(DoInitializeVlc);
		}
		/// <summary>
		/// Indexes out of range and players without media are ignored; a player that is already
		/// playing is only seeked, not restarted.
		/// </summary>
		public void Play(int index, double time)
		{
			ViewDispatcher.Invoke(() =>
			{
				if (index >= 0 && index < _MediaPlayers.Count)
				{
					MediaPlayer player = _MediaPlayers[index];
					if (player.Media != null)
					{
						Task.Run(() =>
						{
							if (!player.IsPlaying)
							{
								lock (_EndReportedPlayers)
									_EndReportedPlayers.Remove(player);
								// Set by the Stopped event so the wait below can end if another
								// call stops the player meanwhile.
								bool stopped = false;
								EventHandler<EventArgs> onStopped = (s, e) => stopped = true;
								player.Stopped += onStopped;
								player.Play();
								// Play is asynchronous in libVLC, so this waits for the Playing
								// state before seeking; setting Time on a player that is not yet
								// playing may not take effect. The wait ends early if the player
								// is stopped; otherwise it has no timeout, so a stream that never
								// reaches Playing keeps this pool thread spinning.
								while (player.State != VLCState.Playing && !Volatile.Read(ref stopped))
									Thread.Sleep(1);
								player.Stopped -= onStopped;
								// A player stopped during the wait is left stopped and is not
								// seeked.
								if (Volatile.Read(ref stopped))
									return;
							}
							// The time comes in seconds and libVLC takes milliseconds, so 12.5
							// becomes 12500.
							player.Time = (long)(time * 1000);
						});
					}
				}
			});
		}
		/// <summary>
		/// Polls on a pool thread so the dispatcher is not held while libVLC stops; there is no
		/// timeout.
		/// </summary>
		public void Stop(int index)
		{
			ViewDispatcher.Invoke(() =>
			{
				if (index >= 0 && index < _MediaPlayers.Count)
				{
					MediaPlayer player = _MediaPlayers[index];
					if (player.Media != null)
					{
						Task.Run(() =>
						{
							if (player.IsPlaying)
							{
								player.Stop();
								while (player.State != VLCState.Stopped)
									Thread.Sleep(1);
							}
						});
					}
				}
			});
		}

		public string GetCurrentUri(int index)
		{
			// Result blocks the caller until the dispatcher has run the lambda; null means the
			// index is out of range or no media is set.
			return ViewDispatcher.InvokeAsync(() =>
			{
				if (index >= 0 && index < _MediaPlayers.Count)
					return _MediaPlayers[index].Media?.Mrl;
				return null;
			}).Result;
		}
		public void SetCurrentUri(int index, string uri)
		{
			try
			{
				if (index >= 0 && index < _MediaPlayers.Count)
				{
					var current = _MediaPlayers[index].Media?.Mrl;
					// The same URI leaves the player untouched, so playback continues; any
					// exception in the swap is swallowed.
					if (current is null || current != uri)
					{
						// The current stream is stopped on this thread before its media is
						// swapped, so the stop completes before the new media is assigned.
						MediaPlayer playing = _MediaPlayers[index];
						if (playing.IsPlaying)
							playing.Stop();
						ViewDispatcher.Invoke(() =>
						{
							MediaPlayer player = _MediaPlayers[index];
							player.Media = VideoTools.GetVlcMedia(uri, FromType.FromLocation);
							// Removing before adding keeps exactly one EndReached subscription,
							// even after repeated swaps or after EndReached detached it.
							player.EndReached -= EndReached; player.EndReached += EndReached;
							// A new stream takes the state of the global mute checkbox.
							player.Mute = (bool)mute.IsChecked;
						});
					}
				}
			}
			catch { }
		}

		public void RefreshChart()
		{
			ViewDispatcher.Invoke(DoRefreshChart);
		}
		public void RefreshScales()
		{
			ViewDispatcher.InvokeAsync(DoRefreshScales);
		}
		public void RefreshMarkers()
		{
			ViewDispatcher.InvokeAsync(DoRefreshMarkers);
		}
		#endregion
		#region Presenter events

		

		#endregion
		#region View events

		public override AtomPersistenceData SaveOptions()
		{
			try
			{
				// Null is returned when the presenter is not an audio presenter or building the
				// data throws.
				if (Presenter is not IPresenterAudioPlayer presenter)
					return null;

				return new ViewAudioPlayerPersistenceData()
				{
					SelectedXAxisType = presenter.SelectedXAxisType,
					UnMutedStreams = [.. presenter.UnMutedStreams],
					IsMuteAll = mute.IsChecked ?? false,
					SoloStream = presenter.SoloStream
				};
			}
			catch (Exception ex) { }
			return null;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				foreach (MediaPlayer player in _MediaPlayers)
				{
					player?.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		protected override object CloseViewDelegate(object arg)
		{
			foreach (MediaPlayer player in _MediaPlayers)
			{
				try
				{
					if (player != null)
					{
						ViewDispatcher.InvokeAsync(() =>
						{
							ClearPlayer(player);
							player.Dispose();
						});
					}
				}
				catch (Exception e) { }
			}
			// The clearing and disposing are queued on the dispatcher while the list is emptied now;
			// the queued lambdas already hold the player references they need.
			_MediaPlayers.Clear();
			// Detaches the value-changed handlers that the RoutedEventArgs overload of
			// RecalculateChartHeight registers.
			RemoveAxisYEvents();

			return base.CloseViewDelegate(arg);
		}
		private void ClearPlayer(MediaPlayer player)
		{
			try
			{
				// Media is detached only from a live native player that is playing or has ended;
				// otherwise it is kept.
				if (player != null && player.NativeReference != IntPtr.Zero)
				{
					if (player.IsPlaying || player.State == VLCState.Ended)
					{
						player.Media = null;
					}
				}
			}
			catch (Exception ex)
			{
			}
		}

		private void MenuItem_SetMute_Click(object sender, ItemClickEventArgs e)
		{
			if (Presenter is not IPresenterAudioPlayer presenter)
				return;

			// The Y axis label value is the stream index as a double, so 2.0 mutes stream 2.
			object content = (sender as BarCheckItem)?.DataContext is AxisLabelItem label ? label.Value : null;
			if(content is double)
			{
				presenter.Mute(Convert.ToInt32(content));
			}
		}
		private void MenuItem_SetSolo_Click(object sender, ItemClickEventArgs e)
		{
			if (Presenter is not IPresenterAudioPlayer presenter)
				return;

			object content = (sender as BarCheckItem)?.DataContext is AxisLabelItem label ? label.Value : null;
			if (content is double)
			{
				// The menu item's checked state tells the presenter whether solo is turned on or
				// off.
				presenter.Solo(Convert.ToInt32(content), (sender as BarCheckItem).IsChecked.GetValueOrDefault());
			}
		}

		private void EndReached(object? sender, EventArgs e)
		{
			if(Presenter is not IPresenterAudioPlayer presenter)
				return;

			// All players are scanned instead of using sender, so every player in the Ended state
			// is reported, each under its own index.
			for (int i = 0; i < _MediaPlayers.Count; i++)
			{
				MediaPlayer player = _MediaPlayers[i];
				try
				{
					if (player.State == VLCState.Ended)
					{
						lock (_EndReportedPlayers)
						{
							// Add fails for a player already reported, so a repeated event does
							// not report it twice.
							if (!_EndReportedPlayers.Add(player))
								continue;
						}
						// Detached after reporting; SetCurrentUri attaches it again when new media
						// is set.
						player.EndReached -= EndReached;
						presenter.StreamEndReached(i);
					}
				}
				catch { }
			}
		}

		#endregion
		#region Presenter view bridge

		#endregion
		#region Private view logic

		private void DoBeginDataUpdate()
		{
			try
			{
				// BeginInit and EndInit bracket a batch of presenter changes so the chart is not
				// redrawn for each one.
				theChart?.BeginInit();
			}
			catch { }
		}
		private void DoEndDataUpdate()
		{
			try
			{
				theChart?.EndInit();
			}
			catch { }
		}

		private void DoInitializeVlc()
		{
			try
			{
				if (Presenter is not IPresenterAudioPlayer presenter)
					return;

				// The list grows by creating players and shrinks from its end, clearing and
				// disposing each removed player.
				while (_MediaPlayers.Count < presenter.AudioGraphItems.Count)
				{
					MediaPlayer player = VideoTools.GetVlcMediaPlayer();
					_MediaPlayers.Add(player);
				}
				while (_MediaPlayers.Count > presenter.AudioGraphItems.Count)
				{
					ClearPlayer(_MediaPlayers[_MediaPlayers.Count - 1]);
					MediaPlayer player = _MediaPlayers[_MediaPlayers.Count - 1];
					_MediaPlayers.RemoveAt(_MediaPlayers.Count - 1);
					player.Dispose();
				}
				// With no streams the chart is hidden.
				theChart.Visibility = _MediaPlayers.Count > 0 ? Visibility.Visible : Visibility.Hidden;
			}
			catch (Exception) { }
		}

		private void DoRefreshMarkers()
		{
			try
			{
				// A stream that is heard is drawn thick, a muted one thin and dashed.
				foreach (LineSeries2D series in diagram.Series.OfType<LineSeries2D>())
					if (series.DataContext is AudioGraphItem item)
						series.LineStyle = item.IsMute ? _InactiveLineStyle : _ActiveLineStyle;
			}
			catch (Exception) { }
		}

		private void DoRefreshChart()
		{
			try
			{
				theChart.UpdateData();
			}
			catch (Exception) { }
		}

		private void DoRefreshScales()
		{
			try
			{
				// One unit per stream, so four streams give a whole range of 0 to 3.
				axisYWholeRange.MinValue = 0.0;
				axisYWholeRange.MaxValue = _MediaPlayers.Count - 1.0;
				ResetYAxis();

				if (Presenter is not IPresenterAudioPlayer presenter)
					return;

				((Axis2D)diagram.ActualAxisX).ActualWholeRange.SetAuto();
				if (presenter.SelectedXAxisType == AxisType.TimeOfTheDay)
					((Axis2D)diagram.ActualAxisX).ActualWholeRange.MinValue = presenter.RaceStartTime.Subtract(presenter.RaceStartTime.TimeOfDay);
				else
					((Axis2D)diagram.ActualAxisX).ActualWholeRange.MinValue = presenter.RaceStartTime;
			}
			catch (Exception) { }
		}

		#endregion

		#region XAxisY Shift

		/// <summary>
		/// Both visual ranges go back to automatic, then the Y span is fitted to the height again.
		/// </summary>
		private void ResetYAxis()
		{
			((Axis2D)diagram.ActualAxisX).ActualVisualRange.SetAuto();
			((Axis2D)diagram.ActualAxisY).ActualVisualRange.SetAuto();

			RecalculateChartHeight();
		}

		private void ResetYAxis(object sender, RoutedEventArgs e)
		{
			ResetYAxis();
		}
		private void Zoom_Reset(object sender, ItemClickEventArgs e)
		{
			ResetYAxis();
		}

		/// <summary>
		/// Kept so that RemoveAxisYEvents can detach the same handlers on close.
		/// </summary>
		private PropertyDescriptor _AxisYMinValueDescriptor = null;
		private PropertyDescriptor _AxisYMaxValueDescriptor = null;
		private PropertyDescriptor _DiagramActualHeightDescriptor = null;

		private void RemoveAxisYEvents()
		{
			try
			{
				_AxisYMinValueDescriptor?.RemoveValueChanged(axisYWholeRange, RecalculateChartHeight);
				_AxisYMaxValueDescriptor?.RemoveValueChanged(axisYWholeRange, RecalculateChartHeight);
				_DiagramActualHeightDescriptor?.RemoveValueChanged(diagram, RecalculateChartHeight);
			}
			catch (Exception ex)
			{

			}
		}

		private void RecalculateChartHeight(object sender, RoutedEventArgs e)
		{
			// Subscribes the recalculation to changes of the whole range's bounds and of the
			// diagram height, then runs it once.
			_AxisYMinValueDescriptor = DependencyPropertyDescriptor.FromProperty(Range.MinValueProperty, typeof(Range));
			_AxisYMinValueDescriptor.AddValueChanged(axisYWholeRange, RecalculateChartHeight);
			_AxisYMaxValueDescriptor = DependencyPropertyDescriptor.FromProperty(Range.MaxValueProperty, typeof(Range));
			_AxisYMaxValueDescriptor.AddValueChanged(axisYWholeRange, RecalculateChartHeight);
			_DiagramActualHeightDescriptor = DependencyPropertyDescriptor.FromProperty(XYDiagram2D.ActualHeightProperty, typeof(XYDiagram2D));
			_DiagramActualHeightDescriptor.AddValueChanged(diagram, RecalculateChartHeight);

			RecalculateChartHeight(sender, new EventArgs());
		}
		private void RecalculateChartHeight(object sender, EventArgs e)
		{
			RecalculateChartHeight();
		}

		private void RecalculateChartHeight()
		{
			try
			{
				// 40 pixels are set aside, and each stream row gets 30 pixels of the rest.
				var height = (diagram.ActualHeight - 40);
				// Example: a height of 340 gives 300 / 30 = 10 rows, so with a minimum of 0 the
				// visible maximum is 10.
				var value = ((double?)axisYVisualRange.ActualMinValue ?? 0.0) + (height / 30);

				axisYVisualRange.MaxValue = value;

				// When more rows fit than there are streams, for example 10 rows for 4 streams,
				// the view is anchored at 0 so that every stream shows.
				if (value > _MediaPlayers.Count)
					axisYVisualRange.MinValue = 0.0;
				// The whole range is widened whenever the visible maximum goes past it, since the
				// visual range cannot leave the whole range.
				if (value > (double?)axisYWholeRange.ActualMaxValue)
					axisYWholeRange.MaxValue = value;
				
			}
			catch { }
		}

		private void theChart_Zoom(object sender, XYDiagram2DZoomEventArgs e)
		{
			if (!e.NewYRange.Equals(e.OldYRange))
			{
				// Putting back the old Y range and recalculating keeps the row scale set by the
				// height, so only the X axis zooms freely.
				axisYVisualRange.MinValue = e.OldYRange.MinValue;
				axisYVisualRange.MaxValue = e.OldYRange.MaxValue;

				RecalculateChartHeight();
			}
		}

		#endregion

		private void menuitem_Refresh(object sender, RoutedEventArgs e)
		{
			if (Presenter is not IPresenterAudioPlayer presenter)
				return;

			var content = (sender as MenuItem)?.DataContext is AxisLabelItem label ? label.Value : null;
			if (content is double)
			{
				// Reruns the presenter's analysis for the stream whose axis label was clicked.
				presenter.RefreshAnalysis(Convert.ToInt32(content));
			}
		}
	}
}
