/*
 * Exports instant-speed curves for a chosen set of laps to CSV files in a folder the user picks,
 * and keeps a progress figure while it runs. Refresh stores the laps passed as Param. The save
 * command checks the path, sets IsWorking and runs ExportSpeedFiles on a thread-pool task. For
 * each lap that has a session and a recorded lap time, the speed service computes speeds for a
 * one-car list and writes each returned series to its own file. The continuation then switches to
 * the view's dispatcher to clear IsWorking, reset Progress and report either the file count or the
 * error.
 */
using Atom.Core;
using Atom.Mvp;
using Atom.Mvp.Wpf;
using LorroRix.Client.IService.Service;
using LorroRix.Client.IView.Presenter;
using LorroRix.Client.IView.View;
using LorroRix.Client.ObjectData.PersistenceData;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.ObjectData;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace LorroRix.Client.Presenter
{
    public class PresenterExportSpeed : PresenterBaseWpf<IViewExportSpeed>, IPresenterExportSpeed
    {
        private readonly IServiceInstantSpeed _srvInstantSpeed;
        private readonly IServiceTimes _srvTimes;
        private readonly IServiceEventSession _srvEventSession;

        /// <summary>
        /// Laps to export. Only Refresh replaces this, and only when Param holds such a sequence.
        /// It must be set before a save, because Count() on null throws and faults the export task.
        /// </summary>
        IEnumerable<LaptimeViewModel> _selectedCarsAndLaps;
        ICommand _cmdSave;

        ExportSpeedPersistenceData _options;
        /// <summary>
        /// Export progress as a percentage from 0 to 100, recomputed after each lap.
        /// </summary>
        double _progress;

        //====================================================================================================================
        public PresenterExportSpeed(IViewExportSpeed aView, IServiceInstantSpeed srvInstantSpeed, IServiceTimes srvTimes, IServiceEventSession srvEventSession) : base(aView)
        {
            _srvInstantSpeed = srvInstantSpeed;
            _srvTimes = srvTimes;
            _srvEventSession = srvEventSession;

            // A fresh options object exists from construction, so CanSave and DoSave can read
            // ExportPath at once.
            Options = new ExportSpeedPersistenceData();
        }

        public ExportSpeedPersistenceData Options
        {
            get => _options;
            set
            {
                _options = value;
                OnPropertyChanged("Options");
            }
        }


        public double Progress
        {
            get => _progress;
            set
            {
                // A change notification is raised only when the value actually changes, so
                // repeated identical values raise no extra events.
                if (_progress != value)
                {
                    _progress = value;
                    OnPropertyChanged("Progress");
                }
            }
        }

        //====================================================================================================================
        #region Commands

        public ICommand CmdSave
        {
            get
            {
                // The command is created on first read and then reused. CanSave uses the same test
                // as the guard in DoSave, so the enabled state of the command and the method's
                // behaviour match.
                return _cmdSave ?? (_cmdSave = new RelayCommand(DoSave, CanSave));
            }
        }

        #endregion Commands
        //====================================================================================================================
        public override void Refresh()
        {
            base.Refresh();

            // Any other Param leaves the previous selection in place.
            if (Param is IEnumerable<LaptimeViewModel> carAndLaps)
            {
                _selectedCarsAndLaps = carAndLaps;
            }
        }

        private void DoSave()
        {
            // The guard is repeated here because this method can be reached without CanSave. While
            // an export is running, or when the path is empty, it does nothing.
            if (IsWorking || string.IsNullOrEmpty(Options.ExportPath))
            {
                return;
            }
            Progress = 0;
            IsWorking = true;
            // ContinueWith binds to the DoSave overload that takes a Task<int>. That overload runs
            // on a pool thread once Export returns or throws.
            Task.Run(Export).ContinueWith(DoSave);
        }

        private int ExportSpeedFiles()
        {
            // The laps are counted once up front, so progress always has the same denominator.
            int count = _selectedCarsAndLaps.Count();
            int currentCount = 0;
            int processCount = 0;
            // Options are read once here, so edits made while the export runs do not affect it.
            string exportPath = Options.ExportPath;
            int filterLevel = Options.FilterLevel;
            bool useCorrected = Options.UseCorrected;
            foreach (var carAndLap in _selectedCarsAndLaps)
            {
                // When the loop stops early, the method still returns the number of files written
                // so far.
                if (IsClosingView)
                {
                    break;
                }
                if (View is null)
                {
                    break;
                }
                var session = _srvEventSession.SessionMng.GetValue(carAndLap.SessionId);
                if (session is not null)
                {
                    var lapTime = _srvTimes.GetLapTimeByCarSessionAndLapNumber(carAndLap.CarId, carAndLap.SessionId, carAndLap.LapNumber);
                    if (lapTime is not null)
                    {

                        // The series name is built from the car number, session name, lap number
                        // and a lap time formatted like 1:23.4567. LastLaptime must have a value;
                        // otherwise this line throws and the task faults.
                        string carName = $"{carAndLap.CarNumber} {session.Name} {carAndLap.LapNumber} {carAndLap.LastLaptime.Value.ToString("m\\:ss\\.ffff")}";
                        var carList = new List<SelectedInstantSpeedCarViewModel>()
                        {
                            new()
                            {
                                CarId = carAndLap.CarId,
                                LapNumber = carAndLap.LapNumber,
                                LapTimeId = lapTime.Id,
                                SessionId = carAndLap.SessionId,
                                Name = carName
                            }
                        };
                        // The last argument stays true only until the first file has been
                        // confirmed on disk.
                        var listSpeeds = _srvInstantSpeed.ComputeInstantSpeed(carList, filterLevel, 0, 0, null, useCorrected, false, processCount == 0);
                        if (!listSpeeds.IsNullOrEmpty())
                        {
                            foreach (var kvp in listSpeeds)
                            {
                                // Colons and the exact three-character sequence slash, backslash,
                                // dot are removed from each key before it becomes a .csv name
                                // under the export folder.
                                var fileName = Path.Combine(exportPath, kvp.Key.Replace("/\\.", string.Empty).Replace(":", string.Empty) + ".csv");
                                _srvInstantSpeed.ExportSpeeds(kvp.Value.Data, fileName);
                                // Only a file found on disk after the write counts toward the
                                // returned total.
                                if (File.Exists(fileName))
                                {
                                    ++processCount;
                                }
                            }
                        }
                    }
                }
                currentCount++;
                // Example: with 4 laps, Progress is 3 / 4 * 100 = 75 after the third lap. Skipped
                // laps still advance it. The cast to double avoids integer division.
                Progress = ((double)currentCount) / count * 100;
            }
            return processCount;
        }

        private void DoSave(object obj)
        {
            DoSave();
        }

        private void OpenInformation(string message)
        {
            View.DisplayMessage("Information", message, ViewMessageType.Info);
        }

        private bool CanSave(object obj)
        {
            return !IsWorking && !string.IsNullOrEmpty(Options.ExportPath);
        }

        private int Export()
        {
            return ExportSpeedFiles();
        }

        private void DoSave(Task<int> task)
        {
            // When the view is closing or gone, no message is shown and IsWorking and Progress
            // keep their current values.
            if (IsClosingView != true)
            {
                if (View is not null)
                {
                    // Invoke blocks the pool thread until the UI thread has applied these property
                    // changes.
                    View.ViewDispatcher.Invoke(() =>
                    {
                        IsWorking = false;
                        Progress = 0;
                        // On failure the base exception's message is shown and Result is never
                        // read, since reading it would rethrow.
                        if (task.IsFaulted)
                        {
                            OpenInformation($"Erreur lors de l'export : {task.Exception?.GetBaseException().Message}");
                            return;
                        }
                        // The wording differs for zero, one and several files. The folder shown is
                        // read from Options at completion time.
                        if (task.Result == 0)
                        {
                            OpenInformation("Aucun fichier exporté !");
                        }
                        else if (task.Result == 1)
                        {
                            OpenInformation($"Un fichier a été exporté dans le répertoire '{Options.ExportPath}'");
                        }
                        else
                        {
                            OpenInformation($"{task.Result} fichiers ont été exportés dans le répertoire '{Options.ExportPath}'");
                        }
                    });
                }
            }
        }

    }
}
