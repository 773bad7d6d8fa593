/*
 * Client-side service that checks custom field and custom value commands, sends them to the server
 * through the WCF client, and turns the server's replies into MVP messages. The Ask methods
 * validate their input locally, either return an error string or log failures, and send either
 * synchronously or asynchronously. The Get methods read from the field and value managers and add
 * default values for fields that have no stored value yet. Server replies arrive as MVP messages
 * named after the WCF message types; OnMvpMsgreceived queues them, and the After handlers
 * registered in ProcessActions forward the results as column or value messages. Two concurrent
 * dictionaries record which events and sessions were already asked for their values, so repeated
 * requests are skipped until a selected-event change, a replay-data-ready message or
 * ClearAlreadyAskCustomValuesList clears them.
 */
using Atom.Core;
using Atom.Mvp;
using Atom.Mvp.Wpf.Controls.DataGrid;
using Newtonsoft.Json;
using LorroRix.Client.IService.DataManager;
using LorroRix.Client.IService.Service;
using LorroRix.Client.ObjectData.MvpMsgArgs;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using LorroRix.StaticData;
using System;
using static LorroRix.Client.ModelMetier.Service.ServiceMsg;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace LorroRix.Client.ModelMetier.Service
{
	public class ServiceCustomFieldValue : ServiceAsync<LorroRixClientModel>, IServiceCustomFieldValue
	{
		/// <summary>
		/// Event ids whose values AskAllCustomValuesByEvent has already requested; only the keys
		/// are read, and the stored value is always true.
		/// </summary>
		private readonly ConcurrentDictionary<long, bool> _eventAlreadyAsk = new ConcurrentDictionary<long, bool>();
		/// <summary>
		/// Session ids already requested by AskAllCustomValuesBySession, keyed by session id alone;
		/// unlike the event cache, this one is also cleared on MsgOnReplayDataReady.
		/// </summary>
		private readonly ConcurrentDictionary<long, bool> _sessionAlreadyAsk = new ConcurrentDictionary<long, bool>();

		public ServiceCustomFieldValue() : base(500)
		{
			//Traitement sur message reçu depuis le server (résultat de commande envoyée quoi)
			this.ProcessActions.Add(nameof(WcfMsgSetCustomFields), AfterSetCustomFields);
			// Each key is a WCF message type name; the same names are subscribed below and queued
			// in OnMvpMsgreceived, so a new reply type needs an entry here, a subscription and a
			// case in that switch.
			this.ProcessActions.Add(nameof(WcfMsgDeleteCustomFields), AfterDeleteCustomFields);
			this.ProcessActions.Add(nameof(WcfMsgSetCustomValues), AfterSetCustomValues);
			this.ProcessActions.Add(nameof(WcfMsgDeleteCustomValues), AfterDeleteCustomValues);
			this.ProcessActions.Add(nameof(WcfMsgGetAllCustomValues), AfterGetAllCustomValues);
			
			//Traitement sur message reçu depuis le client (évènement ou demande de commande)
			this.SubscribeMvpMsg(MsgOnServerChangedSelectedEvent, MsgPriority.Normal);
			this.SubscribeMvpMsg(nameof(MsgOnReplayDataReady), MsgPriority.Normal);
			this.SubscribeMvpMsg(MsgOnServerDisconnection, MsgPriority.Normal);
			this.SubscribeMvpMsg(nameof(WcfMsgSetCustomFields), MsgPriority.Normal);
			this.SubscribeMvpMsg(nameof(WcfMsgDeleteCustomFields), MsgPriority.Normal);
			this.SubscribeMvpMsg(nameof(WcfMsgSetCustomValues), MsgPriority.After);
			this.SubscribeMvpMsg(nameof(WcfMsgDeleteCustomValues), MsgPriority.After);
			this.SubscribeMvpMsg(nameof(WcfMsgGetAllCustomValues), MsgPriority.After);
			// The timer is started last, once every handler and subscription is registered.
			this.ProcessTimer.Start();
		}

		public ICustomFieldManager FieldMng => this.Mdl.CustomFieldManager;

		public ICustomValueManager ValueMng => this.Mdl.CustomValueManager;

		public override void OnMvpMsgreceived(string message, object args)
		{
			// Only the listed messages are handled; any other message is ignored.
			switch (message)
			{
				case MsgOnServerDisconnection:
					// Processing stops on disconnection and is not restarted here; in this class
					// only a selected-event change starts the timer again.
					StopProcessTask();
					return;

				case nameof(MsgOnReplayDataReady):
					// Only the session cache is cleared, so session values are requested again
					// after replay data is ready while event-level requests stay cached.
					_sessionAlreadyAsk.Clear();
					return;

				case MsgOnServerChangedSelectedEvent:
					// The caches are cleared first so the new event's values are requested again;
					// processing is stopped before the queue is reinitialised, and only then is
					// the timer restarted.
					ClearAlreadyAskCustomValuesList();
					StopProcessTask();
					ReInitMessageQueue();
					ProcessTimer.Start();
					return;

				case nameof(WcfMsgSetCustomFields):
				case nameof(WcfMsgDeleteCustomFields):
				case nameof(WcfMsgSetCustomValues):
				case nameof(WcfMsgDeleteCustomValues):
				case nameof(WcfMsgGetAllCustomValues):
					// Server replies are not handled here; they are queued with their args and
					// processed later under the same message name.
					TryAddToMsQueue(new KeyValuePair<string, object>(message, args));
					return;
			}
		}

		public void AskAllCustomFields(long eventId, bool sendSynchrone)
		{
			// Event ids of zero or below are ignored without sending, and send failures are only
			// logged, so the caller gets no sign of either.
			if (eventId <= 0) return;

			try
			{
				var msg = new WcfMsgGetAllCustomFields(eventId);

				if (sendSynchrone)
				{
					Mdl.SrvWcfClient.SendWcfMsgSynchrone(msg);
				}
				else
				{
					Mdl.SrvWcfClient.SendWcfMsg(msg);
				}
			}
			catch (Exception ex)
			{
				Mdl.Logger.Warn(ex);
			}
		}

		/// <summary>Envoyer une commande au serveur pour ajouter, modifier les Custom Fields</summary>
		/// <returns>Une erreur, si il y a</returns>
		public string AskSetCustomFields(IEnumerable<CustomField> cfs, bool sendSynchrone)
		{
			// Null or empty input returns null, the same value as success, and nothing is sent.
			if (cfs.IsNullOrEmpty()) return null;

			string errorMsg = null;

			try
			{
				// Name clashes are tested against the stored fields of the currently selected
				// event, not of each field's EventId; a null result becomes an empty array.
				var fields = FieldMng.GetAllCustomFields(this.Mdl.SrvContextSelector.CurrentEventId) ?? new CustomField[0];

				// Fields identical to their stored version; they pass validation but are left out
				// of the command.
				List<CustomField> alreadyValid = new List<CustomField>();

				// Validation stops at the first failing field and returns its message; no field of
				// the batch is sent in that case.
				foreach (var cf in cfs)
				{
					if (cf.EventId <= 0)
					{
						errorMsg = "An error occured, event id need to be set";
						break;
					}

					if (string.IsNullOrWhiteSpace(cf.Name))
					{
						errorMsg = "Name can't be empty";
						break;
					}

					if (!IsValidFieldName(cf.Name))
					{
						errorMsg = $"The name \"{cf.Name}\" contain not authorized character.\r\nOnly alphabetic, underscore, and numbers (if not first), are authorized";
						break;
					}

					// A stored field with another id clashes: editing field 5 named "Speed" passes
					// against stored field 5 "Speed", but fails if stored field 7 of the same
					// event is also named "Speed".
					if (fields.Any(x => x.Id != cf.Id && x.EventId == cf.EventId && x.Name == cf.Name))
					{
						errorMsg = $"The name \"{cf.Name}\" is already used for this event";
						break;
					}

					// Duplicates within the batch are found by reference so an object is not
					// compared with itself; two distinct new fields named "Speed" for one event
					// both clash, and the first one is reported.
					if (cfs.Any(x => !Object.ReferenceEquals(x, cf) && x.EventId == cf.EventId && x.Name == cf.Name))
					{
						errorMsg = $"The name \"{cf.Name}\" is also used by another field";
						break;
					}

					// Each value type allows only its own default: Timespan none, String and
					// Enumeration only a string default, Number only a number default.
					if (cf.ValueType == CustomFieldValueType.Timespan)
					{
						if (cf.DefaultNumberValue != null || cf.DefaultStringValue != null)
						{
							errorMsg = $"On field \"{cf.Name}\", default value need to be empty because value is a Time value";
							break;
						}
					}
					else if (cf.ValueType == CustomFieldValueType.String)
					{
						if (cf.DefaultNumberValue != null || cf.DefaultTimespanValue != null)
						{
							errorMsg = $"On field \"{cf.Name}\", default value can't be empty because value is a String value";
							break;
						}
					}
					else if (cf.ValueType == CustomFieldValueType.Number)
					{
						if (cf.DefaultStringValue != null || cf.DefaultTimespanValue != null)
						{
							errorMsg = $"On field \"{cf.Name}\", default value can't be empty because value is a Number value";
							break;
						}
						else if (!string.IsNullOrEmpty(cf.DisplayFormat) && !new[] { "P1", "P", "C", "F", "N", "X", "E", "D", "G", "0", "#" }.Any(x => x[0] == cf.DisplayFormat[0]))
						{
							errorMsg = $"On field \"{cf.Name}\", format isn't recognized";
							break;
						}
					}
					else if (cf.ValueType == CustomFieldValueType.Enumeration)
					{
						if (cf.DefaultNumberValue != null || cf.DefaultTimespanValue != null)
						{
							errorMsg = $"On field \"{cf.Name}\", default value need to be empty because value is a Custom String value";
							break;
						}
						else
						{
							if (string.IsNullOrEmpty(cf.JsonEnumValues))
							{
								errorMsg = $"On field \"{cf.Name}\", values to select can't be empty";
								break;
							}
							else
							{
								// JsonEnumValues must be a JSON array of strings; malformed JSON
								// throws, and the catch below returns that exception's message.
								var customFieldValues = JsonConvert.DeserializeObject<List<string>>(cf.JsonEnumValues);

								// An empty default is allowed; a non-empty one must be in the
								// list, e.g. default "Dry" with ["Dry","Wet"] passes and "Damp"
								// fails.
								if (!string.IsNullOrEmpty(cf.DefaultStringValue)
									&& !string.IsNullOrEmpty(cf.JsonEnumValues)
									&& !customFieldValues.Any(x => x == cf.DefaultStringValue))
								{
									errorMsg = $"On field \"{cf.Name}\", the value you set to default \"{cf.DefaultStringValue}\" need to exist in \"{cf.DefaultStringValue}\"";
									break;
								}
								else if (customFieldValues.GroupBy(x => x).Any(x => x.Count() > 1))
								{
									errorMsg = $"On field \"{cf.Name}\", each value can be set only one time";
									break;
								}
							}
						}
					}

					// Only fields with a positive id that FieldMng still holds are treated as
					// edits; all others are sent as given.
					if (cf.Id > 0)
					{
						var oldField = FieldMng.GetCustomField(cf.Id);

						//Si edition
						if (oldField != null)
						{
							IList<CustomValue> values = null;

							//Si le type a changé, il doit n'y avoir aucune valeur associée au custom Field
							if (oldField.ValueType != cf.ValueType)
							{
								// The values are loaded at most once here and reused by the parent
								// type test below.
								values = ValueMng.GetAllCustomValuesByCustomField(cf.Id);

								if (!values.IsNullOrEmpty())
								{
									errorMsg = $"On field \"{cf.Name}\", CustomValue type can't be changed because value(s) already exists";
									break;
								}
							}

							//Si la cible a changée, il doit n'y avoir aucune valeur associée au custom Field
							if (oldField.ParentType != cf.ParentType)
							{
								if (values == null)
								{
									values = ValueMng.GetAllCustomValuesByCustomField(cf.Id);
								}
								if (!values.IsNullOrEmpty())
								{
									errorMsg = $"On field \"{cf.Name}\", CustomValue linked object can't be changed because value(s) already exists";
									break;
								}
							}

							//Si le field n'a absolument rien changer, rien ne sert de l'envoyer au serveur
							if (cf.Equals(oldField))
							{
								alreadyValid.Add(cf);
							}
						}
					}
				}

				if (errorMsg != null) return errorMsg;

				//Ne pas envoyer au serveur les cf inchangé
				CustomField[] arrayToSend = cfs?.Except(alreadyValid)?.ToArray();

				if (!arrayToSend.IsNullOrEmpty())
				{
					var msg = new WcfMsgSetCustomFields(new WcfMsgSetCustomFields.Arguments(arrayToSend, this.Mdl.InstanceID));

					if (sendSynchrone)
					{
						Mdl.SrvWcfClient.SendWcfMsgSynchrone(msg);
					}
					else
					{
						Mdl.SrvWcfClient.SendWcfMsg(msg);
					}
				}

				errorMsg = null;
			}
			catch (Exception ex)
			{
				Mdl.Logger.Warn(ex);
				errorMsg = ex.Message;
			}
			return errorMsg;
		}

		/// <summary>Envoyer une commande au serveur pour supprimer les Custom Fields</summary>
		public void AskDeleteCustomFields(IEnumerable<long> ids, bool sendSynchrone)
		{
			// Ids are forwarded without local checks, and errors are only logged.
			if (ids.IsNullOrEmpty()) return;

			try
			{
				var msg = new WcfMsgDeleteCustomFields(new WcfMsgDeleteCustomFields.Arguments(ids.ToArray(), this.Mdl.InstanceID));

				if (sendSynchrone)
				{
					Mdl.SrvWcfClient.SendWcfMsgSynchrone(msg);
				}
				else
				{
					Mdl.SrvWcfClient.SendWcfMsg(msg);
				}
			}
			catch (Exception ex)
			{
				Mdl.Logger.Warn(ex);
			}
		}

		/// <summary>Obtenir les Custom Fields d'un évènement</summary>
		public IList<CustomField> GetAllCustomFields(long eventId)
		{
			return this.FieldMng.GetAllCustomFields(eventId);
		}

		public void AskAllCustomValuesByEvent(long eventId, bool sendSynchrone)
		{
			if (eventId <= 0) return;

			try
			{
				// The event is recorded only after the send returns without throwing, so a failed
				// send is retried on the next call; this request passes 0 where the by-session
				// request passes the session id.
				if (!_eventAlreadyAsk.ContainsKey(eventId))
				{
					var msg = new WcfMsgGetAllCustomValues(new WcfMsgGetAllCustomValues.Arguments(eventId, 0));

					if (sendSynchrone)
					{
						Mdl.SrvWcfClient.SendWcfMsgSynchrone(msg);
					}
					else
					{
						Mdl.SrvWcfClient.SendWcfMsg(msg);
					}

					_eventAlreadyAsk.TryAdd(eventId, true);
				}
			}
			catch (Exception ex)
			{
				Mdl.Logger.Warn(ex);
			}
		}

		public void AskAllCustomValuesBySession(long eventId, long sessionId, bool sendSynchrone)
		{
			// Both ids must be positive, otherwise nothing is sent.
			if (eventId <= 0 || sessionId <= 0) return;

			try
			{
				// Keyed by session id only; as in the event variant, the id is recorded only when
				// the send did not throw.
				if (!_sessionAlreadyAsk.ContainsKey(sessionId))
				{
					var msg = new WcfMsgGetAllCustomValues(new WcfMsgGetAllCustomValues.Arguments(eventId, sessionId));

					if (sendSynchrone)
					{
						Mdl.SrvWcfClient.SendWcfMsgSynchrone(msg);
					}
					else
					{
						Mdl.SrvWcfClient.SendWcfMsg(msg);
					}

					_sessionAlreadyAsk.TryAdd(sessionId, true);
				}
			}
			catch (Exception ex)
			{
				Mdl.Logger.Warn(ex);
			}
		}

		/// <summary>Envoyer une commande au serveur pour ajouter, modifier les Custom Values</summary>
		/// <returns>Une erreur, si il y a</returns>
		public string AskSetCustomValues(IEnumerable<CustomValue> cfs, bool sendSynchrone)
		{
			// Null or empty input returns null and nothing is sent.
			if (cfs.IsNullOrEmpty()) return null;

			string errorMsg = null;

			try
			{
				// Each value is checked against its field from FieldMng; the first failure stops
				// the loop and is returned, and nothing is sent.
				foreach (var cf in cfs)
				{
					if (cf.CustomFieldId <= 0)
					{
						errorMsg = "An error occured, event id need to be set";
						break;
					}

					if (cf.EventId <= 0)
					{
						errorMsg = "An error occured, event id need to be set";
						break;
					}

					var field = FieldMng.GetCustomField(cf.CustomFieldId);

					// A field that FieldMng no longer holds ends validation with an error instead
					// of sending a value for it.
					if (field == null)
					{
						errorMsg = $"An error occured, it seems this custom value's field ({cf.CustomFieldId}) was deleted while sending this command to the server";
						break;
					}

					// Required ids per parent type. Event needs lap and session at zero. Session
					// needs a session, with lap and car at zero. CarSession needs a session and a
					// car, with lap at zero. Lap needs lap, session and car all above zero. Other
					// parent types, such as Car, get no id check here.
					switch (field.ParentType)
					{
						case CustomFieldParentType.Event:
							if (cf.LapNumber > 0)
							{
								errorMsg = $"On value of field \"{field.Name}\", lap number need to be set to zero because value is a Event custom value";
								break;
							}
							else if (cf.SessionId > 0)
							{
								errorMsg = $"On value of field \"{field.Name}\", session id need to be set to zero because value is a Event custom value";
								break;
							}
							break;

						case CustomFieldParentType.Session:
							if (cf.LapNumber > 0)
							{
								errorMsg = $"On field \"{field.Name}\", lap number need to be set to zero because value is a Session custom value";
								break;
							}
							else if (cf.CarId > 0)
							{
								errorMsg = $"On value of field \"{field.Name}\", car id need to be set to zero because value is a Session custom value";
								break;
							}
							else if (cf.SessionId <= 0)
							{
								errorMsg = $"On value of field \"{field.Name}\", session id need to be set because value is a Session custom value";
								break;
							}
							break;

						case CustomFieldParentType.CarSession:
							if (cf.LapNumber > 0)
							{
								errorMsg = $"On value of field \"{field.Name}\", lap number need to be set to zero because value is a Car custom value";
								break;
							}
							else if (cf.SessionId <= 0)
							{
								errorMsg = $"On value of field \"{field.Name}\", session id need to be set because value is a Car custom value";
								break;
							}
							else if (cf.CarId <= 0)
							{
								errorMsg = $"On value of field \"{field.Name}\", car id need to be set because value is a Car custom value";
								break;
							}
							break;

						case CustomFieldParentType.Lap:
							if (cf.LapNumber <= 0)
							{
								errorMsg = $"On value of field \"{field.Name}\", lap number need to be set because value is a Lap custom value";
								break;
							}
							else if (cf.SessionId <= 0)
							{
								errorMsg = $"On value of field \"{field.Name}\", session id need to be set because value is a Lap custom value";
								break;
							}
							else if (cf.CarId <= 0)
							{
								errorMsg = $"On value of field \"{field.Name}\", car id need to be set because value is a Lap custom value";
								break;
							}
							break;
					}

					// The breaks inside the switch only leave the switch, so this test is what
					// stops the foreach on a parent type error.
					if (errorMsg != null) break;

					// Each value type accepts only its own slot: a Number field with NumberValue 3
					// and StringValue "x" fails, while a value with every slot null passes.
					switch (field.ValueType)
					{
						case CustomFieldValueType.Timespan:
							if (cf.StringValue != null || cf.NumberValue != null)
							{
								errorMsg = $"On value of field \"{field.Name}\", time or number value need to be empty, it's a time custom value";
								break;
							}
							break;

						case CustomFieldValueType.String:
							if (cf.TimespanValue != null || cf.NumberValue != null)
							{
								errorMsg = $"On value of field \"{field.Name}\", time need to be empty and string value can't be empty, it's a string field";
								break;
							}
							break;

						case CustomFieldValueType.Number:
							if (cf.TimespanValue != null || cf.StringValue != null)
							{
								errorMsg = $"On value of field \"{field.Name}\", number value can't be empty and string need to be empty, it's a number field";
								break;
							}
							break;

						case CustomFieldValueType.Enumeration:
							if (cf.NumberValue != null || cf.TimespanValue != null)
							{
								errorMsg = $"On value of field \"{field.Name}\", number or mumber value need to be empty, it's a custom string field";
								break;
							}
							else if (cf.StringValue != null)
							{
								if (string.IsNullOrEmpty(field.JsonEnumValues))
								{
									errorMsg = $"On field \"{field.Name}\", values to select can't be empty";
									break;
								}
								else
								{
									var customFieldValues = JsonConvert.DeserializeObject<List<string>>(field.JsonEnumValues);

									if (customFieldValues.IsNullOrEmpty())
									{
										errorMsg = $"On field \"{field.Name}\", values to select can't be empty";
										break;
									}
									else if (!customFieldValues.Any(x => x == cf.StringValue))
									{
										errorMsg = $"On field \"{field.Name}\", the value you set \"{cf.StringValue}\" need to exist in \"{field.Name}\"";
										break;
									}
								}
							}
							break;
					}

					// Same role as the test above, for value type errors.
					if (errorMsg != null) break;
				}

				if (errorMsg != null) return errorMsg;

				// The whole batch is sent; unlike AskSetCustomFields, no unchanged entries are
				// filtered out.
				var msg = new WcfMsgSetCustomValues(new WcfMsgSetCustomValues.Arguments(cfs.ToArray(), this.Mdl.InstanceID));

				if (sendSynchrone)
				{
					Mdl.SrvWcfClient.SendWcfMsgSynchrone(msg);
				}
				else
				{
					Mdl.SrvWcfClient.SendWcfMsg(msg);
				}

				errorMsg = null;
			}
			catch (Exception ex)
			{
				Mdl.Logger.Warn(ex);
				errorMsg = ex.Message;
			}
			return errorMsg;
		}

		/// <summary>Envoyer une commande au serveur pour supprimer les Custom Values</summary>
		public void AskDeleteAllCustomValues(IEnumerable<long> ids, bool sendSynchrone)
		{
			if (ids.IsNullOrEmpty()) return;

			try
			{
				var msg = new WcfMsgDeleteCustomValues(new WcfMsgDeleteCustomValues.Arguments(ids.ToArray(), this.Mdl.InstanceID));

				if (sendSynchrone)
				{
					Mdl.SrvWcfClient.SendWcfMsgSynchrone(msg);
				}
				else
				{
					Mdl.SrvWcfClient.SendWcfMsg(msg);
				}
			}
			catch (Exception ex)
			{
				Mdl.Logger.Warn(ex);
			}
		}

		public void DeleteAllCustomValueByCar(long carId)
		{
			// Only the local manager is changed; no command is sent to the server.
			this.ValueMng.DeleteAllCustomValueByCar(carId);
		}

		/// <summary>Obtenir les Custom Values d'un évènement</summary>
		public IList<CustomValue> GetCustomValuesByEvent(long eventId, System.Collections.Generic.IList<CustomField> fields)
		{
			// A null field list is loaded for the event; an empty one returns an empty array
			// without reading any values.
			if (fields == null) fields = GetAllCustomFields(eventId);

			if (fields.IsNullOrEmpty()) return new CustomValue[0];

			var list = new List<CustomValue>();

			var listFieldId = new List<long>();

			// Stored values of any parent type are kept, and their field ids mark which fields
			// already have a value.
			var finalList = ValueMng.GetAllCustomValuesByEvent(eventId);

			if (!finalList.IsNullOrEmpty())
			{
				foreach (var value in finalList)
				{
					list.Add(value);
					listFieldId.Add(value.CustomFieldId);
				}
			}

			for (int i = 0; i < fields.Count; i++)
			{
				var field = fields[i];
				// Event fields without a stored value get a new CustomValue holding the field's
				// defaults, with 0 in the first, session, car and lap positions; e.g. fields 1 and
				// 2 with only field 1 stored yield the stored value plus a default for field 2.
				if (!listFieldId.Contains(field.Id) && field.ParentType == CustomFieldParentType.Event)
				{
					list.Add(new CustomValue(0, eventId, 0, 0, 0, field.Id, field.DefaultNumberValue, field.DefaultTimespanValue, field.DefaultStringValue));
				}
			}

			return list;
		}

		/// <summary>Obtenir les Custom Values d'une voiture</summary>
		public IList<CustomValue> GetCustomValuesByCar(long carId, IList<CustomField> fields)
		{
			// The car supplies the event id used to load fields when none are passed; an unknown
			// car falls back to event id 0.
			var car = this.Mdl.SrvCarDriver.CarMng.GetValue(carId);
			if (fields == null) fields = GetAllCustomFields(car?.EventId ?? 0);
			if (fields.IsNullOrEmpty()) return new CustomValue[0];

			var finalList = new List<CustomValue>();

			var listFieldId = new List<long>();

			var valuesFromDB = ValueMng.GetAllCustomValuesByCar(carId);

			if (!valuesFromDB.IsNullOrEmpty())
			{
				foreach (var value in valuesFromDB)
				{
					finalList.Add(value);
					listFieldId.Add(value.CustomFieldId);
				}
			}

			// Without the car, only stored values are returned.
			if (car == null) return finalList;

			for (int i = 0; i < fields.Count; i++)
			{
				var field = fields[i];

				// Only Car parent fields get defaults, built with the car's event id and the car
				// id.
				if (!listFieldId.Contains(field.Id) && field.ParentType == CustomFieldParentType.Car)
				{
					finalList.Add(new CustomValue(0, car.EventId, 0, carId, 0, field.Id, field.DefaultNumberValue, field.DefaultTimespanValue, field.DefaultStringValue));
				}
			}

			return finalList;
		}

		/// <summary>Obtenir les Custom Values d'une session</summary>
		public IList<CustomValue> GetCustomValuesBySession(long sessionId, IList<CustomField> fields)
		{
			// Fields come from the session's event when none are passed; an unknown session falls
			// back to event id 0.
			if (fields == null) fields = GetAllCustomFields(this.Mdl.SessionManager.GetValue(sessionId)?.EventId ?? 0);
			if (fields.IsNullOrEmpty()) return new CustomValue[0];

			var finalList = new List<CustomValue>();

			var listFieldId = new List<long>();

			var valuesFromDB = ValueMng.GetAllCustomValuesBySession(sessionId, insertCustomFieldName: true);

			if (!valuesFromDB.IsNullOrEmpty())
			{
				foreach (var value in valuesFromDB)
				{
					finalList.Add(value);
					listFieldId.Add(value.CustomFieldId);
				}
			}

			// The session is looked up again for its event id; without it, only stored values are
			// returned.
			var session = this.Mdl.SessionManager.GetValue(sessionId);

			if (session == null) return finalList;

			var eventId = session.EventId;

			for (int i = 0; i < fields.Count; i++)
			{
				var field = fields[i];

				// Only Session parent fields get defaults, carrying the session id with car and
				// lap at 0.
				if (!listFieldId.Contains(field.Id) && field.ParentType == CustomFieldParentType.Session)
				{
					finalList.Add(new CustomValue(0, eventId, sessionId, 0, 0, field.Id, field.DefaultNumberValue, field.DefaultTimespanValue, field.DefaultStringValue));
				}
			}

			return finalList;
		}

		/// <summary>Obtenir les Custom Values d'une voiture dans une session</summary>
		public IList<CustomValue> GetCustomValuesByCarSession(long sessionId, long carId, IList<CustomField> fields)
		{
			if (fields == null) fields = GetAllCustomFields(this.Mdl.SessionManager.GetValue(sessionId)?.EventId ?? 0);
			if (fields.IsNullOrEmpty()) return new CustomValue[0];

			var finalList = new List<CustomValue>();

			var listFieldId = new List<long>();

			var valuesFromDB = ValueMng.GetAllCustomValuesByCarSession(sessionId, carId, insertCustomFieldName: true);

			if (!valuesFromDB.IsNullOrEmpty())
			{
				foreach (var value in valuesFromDB)
				{
					finalList.Add(value);
					listFieldId.Add(value.CustomFieldId);
				}
			}

			var session = this.Mdl.SessionManager.GetValue(sessionId);

			if (session == null) return finalList;

			var eventId = session.EventId;

			for (int i = 0; i < fields.Count; i++)
			{
				var field = fields[i];

				// Only CarSession parent fields get defaults, with session and car set and lap at
				// 0.
				if (!listFieldId.Contains(field.Id) && field.ParentType == CustomFieldParentType.CarSession)
				{
					finalList.Add(new CustomValue(0, eventId, sessionId, carId, 0, field.Id, field.DefaultNumberValue, field.DefaultTimespanValue, field.DefaultStringValue));
				}
			}

			return finalList;
		}

		/// <summary>Obtenir les Custom Values d'un tour précis d'une session et d'une voiture précise</summary>
		public Dictionary<int, List<CustomValue>> GetCustomValuesByLap(long sessionId, long carId, IList<int> lapNumbers, IList<CustomField> fields)
		{
			if (fields == null) fields = GetAllCustomFields(this.Mdl.SessionManager.GetValue(sessionId)?.EventId ?? 0);

			var finale = new Dictionary<int, List<CustomValue>>();

			// With no fields or no requested laps, an empty dictionary is returned even if values
			// are stored.
			if (fields.IsNullOrEmpty() || lapNumbers.IsNullOrEmpty()) return finale;

			// For each lap number, the field ids that already have a stored value.
			var fieldIdByLap = new Dictionary<int, List<long>>();

			var valuesFromDB = ValueMng.GetAllCustomValuesByLap(sessionId, carId);

			if (!valuesFromDB.IsNullOrEmpty())
			{
				// The result becomes the dictionary ValueMng returned, and defaults are then added
				// into it; stored laps that are not in lapNumbers stay in the result.
				finale = valuesFromDB;

				foreach (var lapNumber in valuesFromDB.Keys)
				{
					if (!fieldIdByLap.ContainsKey(lapNumber)) fieldIdByLap[lapNumber] = new List<long>();

					foreach (var value in valuesFromDB[lapNumber])
					{
						fieldIdByLap[lapNumber].Add(value.CustomFieldId);
					}
				}
			}

			var session = this.Mdl.SessionManager.GetValue(sessionId);

			if (session == null) return finale;

			var eventId = session.EventId;

			var lapFields = new List<CustomField>();

			for (int i = 0; i < fields.Count; i++)
			{
				var field = fields[i];
				if (field.ParentType == CustomFieldParentType.Lap)
				{
					lapFields.Add(field);
				}
			}

			if (lapFields.IsNullOrEmpty()) return finale;

			// Example: lapNumbers [3,4], lap fields 10 and 11, and only field 10 stored for lap 3;
			// lap 3 gets a default for field 11 appended, and lap 4 gets a new list with defaults
			// for 10 and 11.
			foreach (var lapNumber in lapNumbers)
			{
				List<long> fieldByLap;
				fieldIdByLap.TryGetValue(lapNumber, out fieldByLap);

				if (fieldByLap == null) fieldByLap = new List<long>();

				foreach (var field in lapFields)
				{
					if (!fieldByLap.Contains(field.Id))
					{
						var cv = new CustomValue(0, eventId, sessionId, carId, lapNumber, field.Id, field.DefaultNumberValue, field.DefaultTimespanValue, field.DefaultStringValue);

						if (finale.TryGetValue(lapNumber, out var list))
						{
							list.Add(cv);
						}
						else
						{
							finale[lapNumber] = new List<CustomValue>() { cv };
						}
					}
				}
			}

			return finale;
		}

		public SortedList<long, ICustomColumn> GetCustomColumns(long eventId)
		{
			try
			{
				var fields = FieldMng.GetAllCustomFields(eventId);

				// Any exception is logged and null is returned, not an empty list.
				return this.FieldMng.GetCustomColumns(fields);
			}
			catch (Exception ex)
			{
				Mdl.Logger.Warn(ex);

				return null;
			}
		}

		public void ClearAlreadyAskCustomValuesList()
		{
			try
			{
				// Clearing both caches makes the next value requests for any event or session go
				// to the server again.
				_eventAlreadyAsk.Clear();
				_sessionAlreadyAsk.Clear();
			}
			catch (Exception ex)
			{
				Mdl.Logger.Warn(ex);
			}
		}
		#region Process

		//-----------------------------------------------------------
		#region Traitement sur message reçu depuis le server (résultat de commande envoyée quoi)

		private void AfterSetCustomFields(List<object> args)
		{
			// Like the other reply handlers, this one skips entries of the wrong type or with null
			// content and logs exceptions instead of throwing them.
			if (args == null) return;

			try
			{
				var refreshFields = new List<CustomField>();

				for (int i = 0; i < args.Count; i++)
				{
					var result = args[i] as WcfMsgSetCustomFields.Results;

					if (result == null || result.CustomFields == null) continue;

					refreshFields.AddRange(result.CustomFields);
				}

				if (!refreshFields.IsNullOrEmpty())
				{
					// Each returned field is replaced by the field FieldMng holds under the same
					// id before the columns are built.
					var columns = FieldMng.GetCustomColumns(refreshFields.Select(AddCorrectValues).ToArray());

					if (!columns.IsNullOrEmpty()) SendMvpMsg(MsgAddCustomColums, columns);
				}
			}
			catch (Exception ex)
			{
				base.Logger.Warn($"{this.GetType().Name}.{nameof(AfterSetCustomFields)}: {ex.Message}");
			}
		}

		private void AfterDeleteCustomFields(List<object> args)
		{
			if (args == null) return;

			try
			{
				var listIds = new List<long>();

				for (int i = 0; i < args.Count; i++)
				{
					var result = args[i] as WcfMsgDeleteCustomFields.Results;

					if (result == null || result.CustomFieldIds == null) continue;

					listIds.AddRange(result.CustomFieldIds);
				}

				// Ids from all replies are merged into one clear message, and nothing is sent when
				// there are none.
				if (listIds.Count > 0) SendMvpMsg(MsgClearCustomColumns, new ClearCustomColumnsArg(false, listIds.ToArray()));
			}
			catch (Exception ex)
			{
				base.Logger.Warn($"{this.GetType().Name}.{nameof(AfterDeleteCustomFields)}: {ex.Message}");
			}
		}

		private void ClearSessionCustomValues(List<object> args)
		{
			try
			{
				if (args == null) return;

				var fields = FieldMng.GetAllCustomFields(this.Mdl.SrvContextSelector.CurrentEventId);

				var fieldIds = new List<long>();

				if (!fields.IsNullOrEmpty())
				{
					for (int i = 0; i < fields.Count; i++)
					{
						var field = fields[i];

						if (field.ParentType >= CustomFieldParentType.Session) fieldIds.Add(field.Id);
					}
				}

				SendMvpMsg(MsgClearCustomValues, new ClearCustomValuesArg(false, fieldIds, null));
			}
			catch (Exception ex)
			{
				base.Logger.Warn($"{this.GetType().Name}.{nameof(ClearSessionCustomValues)}: {ex.Message}");
			}
		}

		private void AfterSetCustomValues(List<object> args)
		{
			if (args == null) return;

			try
			{
				var finalList = new List<CustomValue>();

				for (int i = 0; i < args.Count; i++)
				{
					// The pattern match casts and filters in one step; entries that are not
					// results, or that hold no values, are skipped.
					if (!(args[i] is WcfMsgSetCustomValues.Results result) || result.CustomValues == null) continue;

					finalList.AddRange(result.CustomValues);
				}

				if (finalList.Count == 0) return;

				SendMvpMsg(MsgAddCustomValues, finalList);
			}
			catch (Exception ex)
			{
				base.Logger.Warn($"{this.GetType().Name}.{nameof(AfterSetCustomValues)}: {ex.Message}");
			}
		}

		private void AfterDeleteCustomValues(List<object> args)
		{
			if (args == null) return;

			try
			{
				var listIds = new List<long>();

				for (int i = 0; i < args.Count; i++)
				{
					var result = args[i] as WcfMsgDeleteCustomValues.Results;

					if (result == null || result.CustomValueIds == null) continue;

					foreach (var id in result.CustomValueIds)
					{
						// Zero ids are skipped.
						if (id != default)
						{
							listIds.Add(id);
						}
					}
				}

				if (listIds.Count == 0) return;

				SendMvpMsg(MsgClearCustomValues, new ClearCustomValuesArg(false, null, listIds.ToArray()));
			}
			catch (Exception ex)
			{
				base.Logger.Warn($"{this.GetType().Name}.{nameof(AfterDeleteCustomValues)}: {ex.Message}");
			}
		}

		private void AfterGetAllCustomValues(List<object> args)
		{
			if (args == null) return;

			try
			{
				var finalList = new List<CustomValue>();

				for (int i = 0; i < args.Count; i++)
				{
					// Here each entry is the value collection itself, not a Results object as in
					// the other handlers.
					if (!(args[i] is IEnumerable<CustomValue> results)) continue;

					finalList.AddRange(results);
				}

				if (finalList.IsNullOrEmpty()) return;

				SendMvpMsg(MsgAddCustomValues, finalList);
			}
			catch (Exception ex)
			{
				base.Logger.Warn($"{this.GetType().Name}.{nameof(AfterGetAllCustomValues)}: {ex.Message}");
			}
		}

		#endregion Traitement sur message reçu depuis le server (résultat de commande envoyée quoi)

		#endregion Process

		/// <summary>
		/// A name must start with a letter or underscore and continue with letters, digits or
		/// underscores: "_lap2" and "Lap" pass, "2lap" and "lap-time" fail. char.IsLetter accepts
		/// any Unicode letter, so "é" is allowed.
		/// </summary>
		private bool IsValidFieldName(string fieldName)
		{
			if (string.IsNullOrEmpty(fieldName))
			{
				return false;
			}

			if (!(char.IsLetter(fieldName[0]) || fieldName[0] == '_'))
			{
				return false;
			}

			// Parcourir les lettres suivantes (pour les indices 1.. jusqu'à la fin)
			if (fieldName.Length > 1)
			{
				for (var i = 1; i < fieldName.Length; i++)
				{
					if (!(char.IsLetterOrDigit(fieldName[i]) || fieldName[i] == '_'))
					{
						return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Returns the field FieldMng holds under the same id; AfterSetCustomFields uses it to
		/// build columns from the local fields instead of the reply objects.
		/// </summary>
		private CustomField AddCorrectValues(CustomField cf)
			=> FieldMng.GetValue(cf.Id);
	}
}
