/*
 * Edits the data stream source configuration for the current session and sends it to the data
 * stream service. OnConfigChanged() builds the edited object, either as a typed copy of a
 * DataStreamConfig passed in Param or as a fresh factory config for the selected type, and hooks
 * its PropertyChanged so that any edit sets HasChanges. Saving validates the fields for each type,
 * sets IsWorking, serializes the config into a DataStreamConfig and asks the service to apply it.
 * The DATASTREAM_CONFIG_CHANGED message then closes the view when this client's pending save is
 * acknowledged, or reloads when another change for the same session arrives and nothing is
 * unsaved. The PropertyChanged handler is detached before the config is replaced or the view is
 * closed.
 */
using System;
using System.Collections.Generic;
using Atom.Core;
using Atom.Media;
using Atom.Mvp;
using Atom.Mvp.Wpf;
using LorroRix.Client.IService.Service;
using LorroRix.Client.IView.Presenter;
using LorroRix.Client.IView.View;
using LorroRix.ObjectData;
using LorroRix.ObjectData.DataStream;
using LorroRix.ObjectData.WcfMessages;
using LorroRix.StaticData;
using System.ComponentModel;
using System.Windows.Input;

namespace LorroRix.Client.Presenter
{
	/// <summary>
	/// Editor of a DataStream source configuration
	/// </summary>
	public class PresenterEditDataStreamConfig : PresenterBaseWpf<IViewEditDataStreamConfig>, IPresenterEditDataStreamConfig
	{
		private readonly IServiceRpcClient srvClient;
		private readonly IServiceContextSelector srvCtxSelector;
		private readonly IServiceDataStream srvDataStream;

		/// <summary>
		/// Set by field edits and by a type switch; cleared only when this client's own save is
		/// acknowledged.
		/// </summary>
		private bool hasChanges;
		/// <summary>
		/// Typed as object, but the code casts it to INotifyPropertyChanged and IDataStreamConfig,
		/// so it must implement both whenever it is non-null.
		/// </summary>
		private object currentConfig;
		private EDataStream currentDataStreamType;
		private ICommand cmdSave;
		private ICommand cmdBrowseFtp;

		/// <summary>
		/// Constructor
		/// </summary>
		public PresenterEditDataStreamConfig(IViewEditDataStreamConfig aView, IServiceRpcClient srvClient, IServiceContextSelector srvCtxSelector, IServiceDataStream srvDataStream)
			: base(aView)
		{
			this.srvClient = srvClient;
			this.srvCtxSelector = srvCtxSelector;
			this.srvDataStream = srvDataStream;

			SubscribeMvpMsg(ConstantMessageIdsClients.DATASTREAM_CONFIG_CHANGED, MsgPriority.Normal);
		}

		public bool HasChanges
		{
			get { return hasChanges; }
			set
			{
				hasChanges = value;
				OnPropertyChanged(nameof(HasChanges));
			}
		}

		public object CurrentConfig
		{
			get { return currentConfig; }
			set
			{
				currentConfig = value;
				OnPropertyChanged(nameof(CurrentConfig));
			}
		}

		public EDataStream CurrentDataStreamType
		{
			get { return currentDataStreamType; }
			set
			{
				currentDataStreamType = value;
				OnPropertyChanged(nameof(CurrentDataStreamType));
				// Switching type replaces the whole config with a new factory object for the
				// current session, so previously entered field values are dropped and the form
				// counts as changed.
				CurrentConfig = DataStreamConfigFactory.CreateDataStreamConfig(srvCtxSelector.CurrentSessionId, currentDataStreamType);
				HasChanges = true;
			}
		}

		public IEnumerable<PairStringKey<EDataStream>> DataStreamTypes
		{
			get { return srvDataStream.AvailableDataStreams; }
		}

		/// <summary>
		/// Command to save the configuration
		/// </summary>
		public ICommand CmdSave
		{
			// Created on first access and cached, so bindings always get the same command
			// instance.
			get { return cmdSave ?? (cmdSave = new RelayCommand(CmdSaveExecute, CmdSaveCanExecute)); }
		}

		/// <summary>
		/// Command to browse the FTP server
		/// </summary>
		public ICommand CmdBrowseFtp
		{
			get { return cmdBrowseFtp ?? (cmdBrowseFtp = new RelayCommand(BtnBrowseFtpExecute, BtnBrowseFtpCanExecute)); }
		}

		public override void Refresh()
		{
			base.Refresh();

			// The handler is removed from the old object before OnConfigChanged() replaces it;
			// otherwise edits to the discarded object would still set HasChanges.
			if (currentConfig != null)
			{
				((INotifyPropertyChanged)currentConfig).PropertyChanged -= OnConfigChanged;
			}

			OnConfigChanged();
		}

		/// <summary>
		/// Called to process a received message
		/// </summary>
		public override void OnMvpMsgreceived(string message, object args)
		{
			try
			{
				if (message == ConstantMessageIdsClients.DATASTREAM_CONFIG_CHANGED)
				{
					// With nothing loaded there is nothing to compare or close, so only the busy
					// state is cleared.
					if (currentConfig == null)
					{
						IsWorking = false;
						return;
					}

					// Any other payload type is ignored.
					if (args is not WcfMsgSetDataStreamConfig.Results results) return;

					// Change applied
					if (results.InstanceId == srvClient.InstanceId)
					{
						// IsWorking is true only between PerformSave() sending a request and this
						// acknowledgement, so this branch recognises the reply to this presenter's
						// own save.
						if (IsWorking)
						{
							HasChanges = false;
							IsWorking = false;

							// The close is queued on the view dispatcher instead of running inside
							// the message callback.
							View.ViewDispatcher.BeginInvoke(new Action(() =>
							{
								bClose_Executed();
							}));
						}
						else
						{
							// External change
							if (results.Config?.SessionId == (currentConfig as IDataStreamConfig)?.SessionId && !HasChanges)
							{
								Refresh();
							}
						}
					}
					// External change
					else if (results.Config?.SessionId == (currentConfig as IDataStreamConfig)?.SessionId && !hasChanges)
					{
						Refresh();
					}
				}
			}
			catch (Exception ex)
			{
				// Exceptions are logged with their message only and are not rethrown.
				Logger.Error("PresenterEditDataStreamConfig.OnMvpMsgreceived : " + ex.Message);
			}
		}

		public override void CloseView()
		{
			bool canNotClose = false;

			if (hasChanges)
			{
				// A negative answer sets canNotClose. The close is aborted only if that answer has
				// been recorded by the time the check below runs.
				View.ShowConfirmationMessage(ConstantMessagesLabelResources.CHANGES_NOT_SAVED_CONF_CLOSE, (_) =>
				{
					if (!_) canNotClose = true;
				}, (int)System.Windows.MessageBoxImage.Warning);
			}

			if (canNotClose) return;

			// Detaches the edit handler so the config object no longer updates this presenter
			// after closing.
			if (currentConfig != null)
			{
				((INotifyPropertyChanged)currentConfig).PropertyChanged -= OnConfigChanged;
			}

			base.CloseView();
		}

		private void OnConfigChanged()
		{
			// A session id above zero is treated as an open session; zero or less leaves the
			// editor without a config.
			var sessId = srvCtxSelector.CurrentSessionId;

			if (Param is null)
			{
				if (sessId > 0)
				{
					currentConfig = DataStreamConfigFactory.CreateDataStreamConfig(sessId, currentDataStreamType);
				}
				else
				{
					currentConfig = null;
				}
			}
			else
			{
				// A Param of any other type also leaves the editor empty.
				var readOnlyConfig = Param as DataStreamConfig;

				if (readOnlyConfig is null)
				{
					currentConfig = null;
				}
				else
				{
					// Edits go to a writable copy, and its serialized Config is deserialized into
					// the typed config using the stored int type cast back to EDataStream.
					var dataStreamConfig = readOnlyConfig.CreateWritableCopy<DataStreamConfig>();
					var typedConfig = DataStreamConfigFactory.DeserializeConfig(dataStreamConfig.Config, (EDataStream)dataStreamConfig.EDataStreamType) as IDataStreamConfig;

					// The fields are assigned directly, not through the properties. The
					// CurrentDataStreamType setter would replace the config with a fresh one and
					// set HasChanges.
					currentDataStreamType = typedConfig!.DataStreamType;
					currentConfig = typedConfig;	
				}
			}

			if (currentConfig != null)
			{
				((INotifyPropertyChanged)currentConfig).PropertyChanged += OnConfigChanged;
			}

			// The notifications are raised by hand because the backing fields were assigned
			// without their setters.
			OnPropertyChanged(nameof(CurrentDataStreamType));
			OnPropertyChanged(nameof(CurrentConfig));
		}


		private void OnConfigChanged(object? sender, PropertyChangedEventArgs e)
		{
			// Any property change on the edited config marks the form dirty, whatever the new
			// value is.
			HasChanges = true;
		}

		private bool PerformSave()
		{
			try
			{
				// With no changes the method returns true without sending anything.
				if (hasChanges)
				{
					if (!ValidateConfig()) return false;

					// Marks a save as pending. Only the acknowledgement in OnMvpMsgreceived or the
					// catch block below clears it, and CmdSaveCanExecute stays false until then.
					IsWorking = true;
					var config = currentConfig as IDataStreamConfig;
					// Both the typed config and the envelope take the current session id. A config
					// loaded from Param for another session is therefore saved into the current
					// one.
					config!.SessionId = srvCtxSelector.CurrentSessionId;
					var dataStreamConfig = new DataStreamConfig()
					{
						SessionId = srvCtxSelector.CurrentSessionId,
						EDataStreamType = (int)config.DataStreamType
					};

					// This is the inverse of the DeserializeConfig call in OnConfigChanged(),
					// keyed by the same int type.
					dataStreamConfig.Config = DataStreamConfigFactory.SerializeConfig(config);

					// The result comes back through OnMvpMsgreceived; returning true only means
					// the request was issued.
					srvDataStream.AskSetDataStreamConfig(dataStreamConfig);
				}

				return true;
			}
			catch (Exception ex)
			{
				Logger.Error("PresenterEditDataStreamConfig.PerformSave : " + ex.Message);
				IsWorking = false;
				return false;
			}
		}

		private bool ValidateConfig()
		{
			// A config that is not an IDataStreamConfig fails without showing any message.
			var conf = (currentConfig as IDataStreamConfig);
			
			if (conf is null) return false;

			// Each case checks its fields in order and stops at the first failure, showing a
			// single warning for that field.
			switch (conf.DataStreamType)
			{
				case EDataStream.Tsl_Timing:

					var timingConfig = conf as TslTimingDataStreamConfig;
					
					if (timingConfig is null) return false;

					if (string.IsNullOrWhiteSpace(timingConfig.TimingUrl))
					{
						View.DisplayMessage(ConstantMessagesNoticeResources.PARAMETER_VALIDATION_FAILURE, ConstantMessagesLabelResources.DATASTREAM_CONFIG_URL, ViewMessageType.Warning);
						return false;
					}

					if (string.IsNullOrWhiteSpace(timingConfig.TimingRaceCode))
					{
						View.DisplayMessage(ConstantMessagesNoticeResources.PARAMETER_VALIDATION_FAILURE, ConstantMessagesLabelResources.DATASTREAM_CONFIG_TIMING_RACE_CODE, ViewMessageType.Warning);
						return false;
					}

					if (timingConfig.TimingRetryGetSession <= 0)
					{
						View.DisplayMessage(ConstantMessagesNoticeResources.PARAMETER_VALIDATION_FAILURE, ConstantMessagesLabelResources.DATASTREAM_CONFIG_TIMING_RETRY_GET_SESSION, ViewMessageType.Warning);
						return false;
					}
					break;

				case EDataStream.AlKamelV2:
					var alkamelConfig = conf as AlKamelV2Config;

					if (alkamelConfig is null) return false;

					if (alkamelConfig.PowerModeAttack <= 0)
					{
						View.DisplayMessage(ConstantMessagesNoticeResources.PARAMETER_VALIDATION_FAILURE, ConstantMessagesLabelResources.DATASTREAM_CONFIG_POWER_MODE_ATTACK, ViewMessageType.Warning);
						return false;
					}

					// The three power modes must be positive and pairwise distinct. For example,
					// Attack 2, Fanboost 3 and Standard 2 fail here with the attack conflict
					// message, before Fanboost is checked at all.
					if (alkamelConfig.PowerModeAttack == alkamelConfig.PowerModeFanboost || alkamelConfig.PowerModeAttack == alkamelConfig.PowerModeStandard)
					{
						View.DisplayMessage(ConstantMessagesNoticeResources.PARAMETER_VALIDATION_FAILURE, ConstantMessagesLabelResources.DATASTREAM_CONFIG_POWER_MODE_ATTACK_CONFLICT, ViewMessageType.Warning);
						return false;
					}

					if (alkamelConfig.PowerModeFanboost <= 0)
					{
						View.DisplayMessage(ConstantMessagesNoticeResources.PARAMETER_VALIDATION_FAILURE, ConstantMessagesLabelResources.DATASTREAM_CONFIG_POWER_MODE_FANBOOST, ViewMessageType.Warning);
						return false;
					}

					if (alkamelConfig.PowerModeFanboost == alkamelConfig.PowerModeAttack || alkamelConfig.PowerModeFanboost == alkamelConfig.PowerModeStandard)
					{
						View.DisplayMessage(ConstantMessagesNoticeResources.PARAMETER_VALIDATION_FAILURE, ConstantMessagesLabelResources.DATASTREAM_CONFIG_POWER_MODE_FANBOOST_CONFLICT, ViewMessageType.Warning);
						return false;
					}

					if (alkamelConfig.PowerModeStandard <= 0)
					{
						View.DisplayMessage(ConstantMessagesNoticeResources.PARAMETER_VALIDATION_FAILURE, ConstantMessagesLabelResources.DATASTREAM_CONFIG_POWER_MODE_STANDARD, ViewMessageType.Warning);
						return false;
					}

					if (alkamelConfig.PowerModeStandard == alkamelConfig.PowerModeFanboost || alkamelConfig.PowerModeStandard == alkamelConfig.PowerModeAttack)
					{
						View.DisplayMessage(ConstantMessagesNoticeResources.PARAMETER_VALIDATION_FAILURE, ConstantMessagesLabelResources.DATASTREAM_CONFIG_POWER_MODE_STANDARD_CONFLICT, ViewMessageType.Warning);
						return false;
					}

					if (alkamelConfig.TimingRetryGetSession <= 0)
					{
						View.DisplayMessage(ConstantMessagesNoticeResources.PARAMETER_VALIDATION_FAILURE, ConstantMessagesLabelResources.DATASTREAM_CONFIG_TIMING_RETRY_GET_SESSION, ViewMessageType.Warning);
						return false;
					}
					
					break;

				case EDataStream.Tsl_Timing_Official:
					
					var tslTimingOfficialConfig = conf as TslTimingOfficialConfig;

					if (tslTimingOfficialConfig is null) return false;

					if (string.IsNullOrWhiteSpace(tslTimingOfficialConfig.ServerHostName))
					{
						View.DisplayMessage(ConstantMessagesNoticeResources.PARAMETER_VALIDATION_FAILURE, ConstantMessagesLabelResources.DATASTREAM_CONFIG_SWT_INVALID_HOST, ViewMessageType.Warning);
						return false;
					}

					if (tslTimingOfficialConfig.ServerPortNumber <= 0)
					{
						View.DisplayMessage(ConstantMessagesNoticeResources.PARAMETER_VALIDATION_FAILURE, ConstantMessagesLabelResources.DATASTREAM_CONFIG_SWT_INVALID_PORT, ViewMessageType.Warning);
						return false;
					}

					if (string.IsNullOrWhiteSpace(tslTimingOfficialConfig.LogPath))
					{
						View.DisplayMessage(ConstantMessagesNoticeResources.PARAMETER_VALIDATION_FAILURE, ConstantMessagesLabelResources.DATASTREAM_CONFIG_DEBUGLOGPATH, ViewMessageType.Warning);
						return false;
					}

					if (tslTimingOfficialConfig.TimingRetryGetSession <= 0)
					{
						View.DisplayMessage(ConstantMessagesNoticeResources.PARAMETER_VALIDATION_FAILURE, ConstantMessagesLabelResources.DATASTREAM_CONFIG_TIMING_RETRY_GET_SESSION, ViewMessageType.Warning);
						return false;
					}

					break;

				case EDataStream.SwissTiming:
					var swissTimingConfig = conf as SwissTimingConfig;

					if (swissTimingConfig is null) return false;

					if (string.IsNullOrWhiteSpace(swissTimingConfig.FtpServerHostName))
					{
						View.DisplayMessage(ConstantMessagesNoticeResources.PARAMETER_VALIDATION_FAILURE, ConstantMessagesLabelResources.DATASTREAM_CONFIG_FTP_SERVER_HOSTNAME, ViewMessageType.Warning);
						return false;
					}

					if (swissTimingConfig.FtpServerPortNumber <= 0)
					{
						View.DisplayMessage(ConstantMessagesNoticeResources.PARAMETER_VALIDATION_FAILURE, ConstantMessagesLabelResources.DATASTREAM_CONFIG_FTP_SERVER_PORT_NUMBER, ViewMessageType.Warning);
						return false;
					}

					if (swissTimingConfig.FtpReadDataInterval <= 0)
					{
						View.DisplayMessage(ConstantMessagesNoticeResources.PARAMETER_VALIDATION_FAILURE, ConstantMessagesLabelResources.DATASTREAM_CONFIG_FTP_READ_DATA_INTERVAL, ViewMessageType.Warning);
						return false;
					}

					if (string.IsNullOrWhiteSpace(swissTimingConfig.FtpFolderPath))
					{
						View.DisplayMessage(ConstantMessagesNoticeResources.PARAMETER_VALIDATION_FAILURE, ConstantMessagesLabelResources.DATASTREAM_CONFIG_FTP_FOLDER, ViewMessageType.Warning);
						return false;
					}

					if (string.IsNullOrWhiteSpace(swissTimingConfig.LocalReadFilesDirectory))
					{
						View.DisplayMessage(ConstantMessagesNoticeResources.PARAMETER_VALIDATION_FAILURE, ConstantMessagesLabelResources.DATASTREAM_CONFIG_LOCAL_READ_FILE_DIRECTORY, ViewMessageType.Warning);
						return false;
					}

					if (string.IsNullOrWhiteSpace(swissTimingConfig.LogPath))
					{
						View.DisplayMessage(ConstantMessagesNoticeResources.PARAMETER_VALIDATION_FAILURE, ConstantMessagesLabelResources.DATASTREAM_CONFIG_DEBUGLOGPATH, ViewMessageType.Warning);
						return false;
					}

					if (swissTimingConfig.TimingRetryGetSession <= 0)
					{
						View.DisplayMessage(ConstantMessagesNoticeResources.PARAMETER_VALIDATION_FAILURE, ConstantMessagesLabelResources.DATASTREAM_CONFIG_TIMING_RETRY_GET_SESSION, ViewMessageType.Warning);
						return false;
					}
					
					// A missing local time offset only shows an information message; validation
					// still succeeds.
					if (!DateTimeHelper.LocalTimeOffset.HasValue)
					{
						View.DisplayMessage(ConstantMessagesNoticeResources.DATETIME_HELPER_NO_SERVER_TIMING, ConstantMessagesNoticeResources.DATETIME_HELPER_TOP_MESSAGE, ViewMessageType.Info);
					}
					break;

				// Types with no rules always validate as true.
				case EDataStream.Not_Defined: break;
				default: break;
			}

			return true;
		}

		/// <summary>
		/// Shows the type of the edited data stream and the status of the running one; called off
		/// the UI thread, so the message goes through the view dispatcher.
		/// </summary>
		public void GetMoreInformation()
		{
			// Without a typed config nothing is shown.
			if (currentConfig is not IDataStreamConfig conf) return;

			var info = $"{conf.DataStreamType} (session {conf.SessionId}): {srvCtxSelector.CurrentDataStreamStatus}";
			View.ViewDispatcher.BeginInvoke(new Action(() => View.DisplayMessage(nameof(EDataStream), info, ViewMessageType.Info)));
		}

		private void PerformBrowseFtp()
		{
			// Only a SwissTiming config opens the FTP browser; other types do nothing. The dialog
			// receives this presenter's config object as its parameter.
			var conf = currentConfig as SwissTimingConfig;

			if (conf != null)
			{
				ViewManager.ShowDialog(Presenters.ModalSwissTimingFtpBrowser, conf, View);
			}
		}

		#region Descendant implicit access modifier

		private void CmdSaveExecute(object commandArg)
		{
			PerformSave();
		}

		private bool CmdSaveCanExecute(object commandArg)
		{
			// Save is enabled only while there are unsaved changes and no save is pending.
			return hasChanges && !IsWorking;
		}

		private void BtnBrowseFtpExecute(object commandArg)
		{
			PerformBrowseFtp();
		}

		private bool BtnBrowseFtpCanExecute(object commandArg)
		{
			// Browsing is blocked while a save is pending.
			return !IsWorking;
		}

		private void bClose_Executed()
		{
			// This goes through the CloseView override. Because HasChanges is cleared before a
			// save closes the view, no confirmation is asked in that case.
			this.CloseView();
		}

		#endregion Descendant implicit access modifier
	}
}
