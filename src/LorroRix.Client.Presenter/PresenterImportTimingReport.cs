/*
 * Imports a timing report file into the session currently selected. The view binds the file path
 * and file type, which LoadOptions can restore from persisted options. CmdImport first asks for
 * confirmation, and on assent the import request runs on a worker task. The view is then closed on
 * its dispatcher whether the import succeeded or failed.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Atom.Core;
using Atom.Core.Persistence;
using Atom.Mvp;
using Atom.Mvp.Wpf;
using LorroRix.Client.IView.Presenter;
using LorroRix.Client.IView.View;
using LorroRix.Client.IService.Service;
using LorroRix.Client.ObjectData.PersistenceData;
using LorroRix.Client.StaticData;
using LorroRix.StaticData;

namespace LorroRix.Client.Presenter
{
    public class PresenterImportTimingReport : PresenterBaseWpf<IViewImportTimingReport>, IPresenterImportTimingReport
    {
        private readonly IServiceClientConfig m_SrvConfig;
        private readonly IServiceTimingReport m_SrvTimingReport;
        private readonly IServiceContextSelector m_SrvCtx;
        private string m_WorkingMessage;
        private string m_TimingReportFilePath;
        private TimingReportFileType m_SelectedFileType;
        private ICommand m_CmdImport;

        public PresenterImportTimingReport(IViewImportTimingReport aView, IServiceClientConfig srvConfig, IServiceTimingReport srvTimingReport, IServiceContextSelector srvCtx) : base(aView)
        {
            m_SrvConfig = srvConfig;
            m_SrvTimingReport = srvTimingReport;
            m_SrvCtx = srvCtx;
        }

        public string WorkingMessage
        {
            get
            {
                return m_WorkingMessage;
            }
            set
            {
                m_WorkingMessage = value;
                OnPropertyChanged(nameof(WorkingMessage));
            }
        }

        public IEnumerable<PairStringKey<TimingReportFileType>> TimingReportFileTypes
        {
            get
            {
                // Builds a fresh list of the TimingReportFileType values on every read.
                return EnumTools.EnumToList<TimingReportFileType>();
            }
        }

        public string TimingReportFilePath
        {
            get
            {
                return m_TimingReportFilePath;
            }
            set
            {
                m_TimingReportFilePath = value;
                OnPropertyChanged(nameof(TimingReportFilePath));
            }
        }

        public TimingReportFileType SelectedFileType
        {
            get
            {
                return m_SelectedFileType;
            }
            set
            {
                m_SelectedFileType = value;
                OnPropertyChanged(nameof(SelectedFileType));
            }
        }

        public ICommand CmdImport
        {
            get
            {
                // Disabled while IsWorking is true, which Import keeps raised during the request.
                return m_CmdImport ?? (m_CmdImport = new RelayCommand(ProcessImport, (args) => !IsWorking));
            }
        }

        /// <summary>
        /// Nothing to refresh; the state lives only in the bound path and file type.
        /// </summary>
        public override void Refresh()
        {
        }

        public override void LoadOptions(AtomPersistenceData persistenceData)
        {
            ImportTimingReportPersistenceData p = persistenceData as ImportTimingReportPersistenceData;
            if (p != null)
            {
                // The backing fields are set directly; PropertyChanged then shows the restored
                // values in the bound editors.
                m_TimingReportFilePath = p.TimingReportFilePath;
                m_SelectedFileType = p.TimingReportFileType;
                OnPropertyChanged(nameof(TimingReportFilePath));
                OnPropertyChanged(nameof(SelectedFileType));
            }
        }

        private void ProcessImport(object args)
        {
            View.ShowConfirmationMessage(Properties.Resources.Import_ConfirmationMsg, ImportAssent, (int)MessageBoxImage.Question, Properties.Resources.Generic_Warning);
        }

        private void ImportAssent(bool assent)
        {
            if (assent)
            {
                // ContinueWith runs AfterImport once Import has ended. Import catches its own
                // exceptions, so the view closes after a failure as well.
                Task.Run(Import).ContinueWith(AfterImport);
            }
        }

        private void Import()
        {
            IsWorking = true;
            try
            {
                // The session id is read when the import actually runs, not when the command was
                // invoked.
                m_SrvTimingReport.AskImportTimingReport(m_TimingReportFilePath, m_SrvCtx.CurrentSessionId, m_SelectedFileType);
            }
            catch (Exception ex)
            {
                // A failure is only logged. No message is shown to the user from here.
                Logger.Warn(Properties.Resources.Import_ErrorWarningMsg + ex.Message);
            }
            finally
            {
                IsWorking = false;
            }
        }

        private void AfterImport(Task task)
        {
            // The continuation may run off the UI thread, so CloseView is queued on the view's
            // dispatcher.
            View.ViewDispatcher.InvokeAsync(CloseView);
        }
    }
}
