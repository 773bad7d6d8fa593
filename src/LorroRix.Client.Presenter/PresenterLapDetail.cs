/*
 * Builds the lap detail rows for the lap detail view from laptimes selected elsewhere. The
 * constructor subscribes to the LaptimesSelected message. When that message arrives with a list of
 * laptime view models, the handler stores a copy on the UI thread and calls Refresh. Refresh
 * clears Data, then asks the times service once for each distinct car and session in the selection
 * and adds a row for each returned time whose lap number is not zero.
 */
#pragma warning disable CA1447
using Atom.Mvp;
using Atom.Mvp.Wpf;
using LorroRix.Client.IView.Presenter;
using LorroRix.Client.IView.View;
using LorroRix.Client.IService.Service;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.ObjectData;
using System.Collections.Generic;
using Atom.Core;
using System.Collections.ObjectModel;
using System.Linq;
using System;
using System.Windows;



namespace LorroRix.Client.Presenter
{

    public class PresenterLapDetail : PresenterBaseWpf<IViewLapDetail>, IPresenterLapDetail
    {

        private readonly IServiceTimes _serviceTimes;

        private ObservableCollection<LapDetailViewModel> _data = new ObservableCollection<LapDetailViewModel>();

        private List<LaptimeViewModel> _selectedLaptimes = new List<LaptimeViewModel>();

        public PresenterLapDetail(IViewLapDetail view, IServiceTimes srvTimes)
              : base(view)
        {

            _serviceTimes = srvTimes;

            this.SubscribeMvpMsg(MessageKeys.LaptimesSelected, MsgPriority.Normal);
        }

        public ObservableCollection<LapDetailViewModel> Data
        {
            get
            {
                return _data;
            }
        }

        public override void Refresh()
        {
            base.Refresh();


            // Data is rebuilt from scratch on each refresh, so a null or empty selection leaves it
            // empty.
            _data.Clear();
            if (_selectedLaptimes.IsNullOrEmpty() == false)
            {
                // Grouping keeps the first laptime for each car and session, and its
                // CarNameDisplay labels every row for that pair; for example, two picks of car 5
                // and one of car 7 in the same session give two service calls.
                foreach (var o in _selectedLaptimes.GroupBy(_l => new { _l.CarId, _l.SessionId }).Select(_g => _g.First()))
                {
                    // One service call per selected car and session, so that car's times are
                    // loaded and listed once.
                    var _dur =  _serviceTimes.GetAllInOutTimesByCarAndSession(o.CarId, o.SessionId,true);
                    if (_dur.IsNullOrEmpty() == false)
                    {
                        // Times with lap number 0 get no row.
                        foreach (var ioTime in _dur.Where(_o => _o.LapNumber != 0))
                        {
                            _data.Add(new LapDetailViewModel(ioTime.SessionId, ioTime.CarId, ioTime.LapNumber)
                            {
                                CarNameDisplay = o.CarNameDisplay,
                                PassingTime = ioTime.PassingTime,
                                RaceTime = ioTime.RaceTime,
                                TimeType = ioTime.TimeType,
                                Value = ioTime.InOut_Time,
                            });
                        }
                    }
                }
            }
        }

        public override void OnMvpMsgreceived(string message, object args)
        {

            try
            {
                if (message == MessageKeys.LaptimesSelected)
                {
                    if (args is IList<LaptimeViewModel> _list)
                    {
                        // Invoke runs the update synchronously on the UI thread, where the
                        // ObservableCollection bound to the view is changed.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            _selectedLaptimes = _list.ToList();
                            this.Refresh();
                        });
                    }
                }
            }
            catch (Exception _e)
            {
                // Failures are logged as a warning with the exception message only and are not
                // rethrown.
                base.Logger.Warn(base.GetType().Name + ".OnMvpMsgreceived error : " + _e.Message);
            }
        }
    }
}
