/*
 * Keeps a bindable, thread-shared list of race-message view models for the current session in step
 * with server replies and application events. Broad events start a full rebuild on a pool thread,
 * and car-related events reload the team and enemy car lists. Server replies are merged into the
 * list or removed from it, and outgoing requests go through the WCF client. Each view model is
 * built by GetViewModel, which sets flag categories from configured keywords and matches message
 * words against the cached car lists. viewModelLock guards the list and carsLock the car lists;
 * when both are held, viewModelLock is taken first.
 */
using Atom.Core;
using Atom.Mvp;
using Atom.Mvp.Wpf;
using LorroRix.Client.IService.DataManager;
using LorroRix.Client.IService.Service;
using LorroRix.Client.ObjectData.PersistenceData;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace LorroRix.Client.ModelMetier.Service
{
    public class ServiceRaceMessage : Service<LorroRixClientModel>, IServiceRaceMessage
    {
        /// <summary>
        /// Bound list that the handlers and the rebuild change only while holding viewModelLock.
        /// </summary>
        private readonly CrossThreadBindingList<RaceMessageViewModel> viewModelMessages;
        /// <summary>
        /// Keyword arrays hold upper-cased entries and stay null until LoadKeywords runs during a
        /// full rebuild; while null, GetViewModel leaves the matching flag false.
        /// </summary>
        private string[] greenKeywords;
        private string[] yellowKeywords;
        private string[] redKeywords;
        private string[] checkeredFlagKeywords;
        private string[] fcyKeywords;
        private string[] safetyCarKeywords;
        private string[] carKeywords;
        /// <summary>
        /// Built once in the constructor, so later changes to the specialCharacter fields do not
        /// reach it.
        /// </summary>
        private Regex specialCharactersRegex;
        /// <summary>
        /// Car identifiers compared word by word with message text; read and written only under
        /// carsLock.
        /// </summary>
        private readonly List<string> myTeamCars = new List<string>();
        private readonly List<string> enemyCars = new List<string>();
        private object viewModelLock = new object();
        private object carsLock = new object();
        /// <summary>
        /// These four values are interpolated into the character class of specialCharactersRegex
        /// when the object is built.
        /// </summary>
        private string specialCharacter1 = "";
        private string specialCharacter2 = "";
        private string specialCharacter3 = "";
        private string specialCharacter4 = "";

        public ServiceRaceMessage() : base()
        {
            viewModelMessages = new CrossThreadBindingList<RaceMessageViewModel>();
            specialCharactersRegex = new Regex($@"[\?\{specialCharacter1}{specialCharacter2}\\\{specialCharacter3}\$\{specialCharacter4}!]", RegexOptions.IgnoreCase);

            // Every subscription below is delivered to OnMvpMsgreceived, which decides what work
            // each message triggers.
            SubscribeMvpMsg(MvpMsgs.LoadServices, MsgPriority.Major);
            SubscribeMvpMsg(MvpMsgs.CurrentSessionChanged, MsgPriority.Major);
            SubscribeMvpMsg(MvpMsgs.SessionResultChanged, MsgPriority.Major);

            SubscribeMvpMsg(MvpMsgs.SetRaceMessages, MsgPriority.After);
            SubscribeMvpMsg(MvpMsgs.DeleteRaceMessages, MsgPriority.After);

            SubscribeMvpMsg(MvpMsgs.ConfigEpcObliation, MsgPriority.After);
            SubscribeMvpMsg(MvpMsgs.ApplicationReady, MsgPriority.After);
            SubscribeMvpMsg(MvpMsgs.CarManagerReady, MsgPriority.After);
            SubscribeMvpMsg(MvpMsgs.TransponderChanged, MsgPriority.After);
            SubscribeMvpMsg(MvpMsgs.ReplayStateChanged, MsgPriority.After);
        }

        public IRaceMessageManager RaceMsgMng
        {
            get
            {
                return Mdl.RaceMsgManager;
            }
        }

        public CrossThreadBindingList<RaceMessageViewModel> ViewModelMessages
        {
            get
            {
                return viewModelMessages;
            }
        }

        /// <summary>
        /// Only sends the request and does not wait for a reply; any send failure is logged as a
        /// warning and swallowed.
        /// </summary>
        public void AskAllRaceMessages(long sessionId)
        {
            try
            {
                Mdl.SrvWcfClient.SendWcfMsg(new WcfMsgGetAllRaceMessages(sessionId));
            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn(ex);
            }
        }

        public void AskSetRaceMessages(IEnumerable<RaceMessage> raceMessages)
        {
            // Null or empty input sends nothing.
            if (raceMessages.IsNullOrEmpty())
            {
                return;
            }

            try
            {
                // The request carries this client's InstanceID along with a copy of the messages.
                WcfMsgSetRaceMessages wcfMsg = new WcfMsgSetRaceMessages(new WcfMsgSetRaceMessages.Arguments(raceMessages.ToArray(), Mdl.InstanceID));
                Mdl.SrvWcfClient.SendWcfMsg(wcfMsg);
            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn(ex);
            }
        }

        public void AskDeleteRaceMessages(IEnumerable<long> ids)
        {
            if (ids.IsNullOrEmpty())
            {
                return;
            }

            try
            {
                // Ids are copied into an array, so later changes to the caller's sequence are not
                // sent.
                Mdl.SrvWcfClient.SendWcfMsg(new WcfMsgDeleteRaceMessages(new WcfMsgDeleteRaceMessages.Arguments(ids.ToArray(), Mdl.InstanceID)));
            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn(ex);
            }
        }

        /// <summary>
        /// Reads the messages stored locally for the session; by default they are passed through
        /// the race-time service filter, and with the filter off the manager's result is returned
        /// as is.
        /// </summary>
        public IEnumerable<RaceMessage> GetAllRaceMessages(long sessionId, bool useRaceTimeFilter = true)
        {
            IEnumerable<RaceMessage> raceMessages = RaceMsgMng.GetAllRaceMessageBySession(sessionId);
            if (!useRaceTimeFilter)
            {
                return raceMessages;
            }

            return Mdl.SrvRaceTime.FilterByRaceTime(raceMessages);
        }

        public override void OnMvpMsgreceived(string message, object args)
        {
            try
            {
                switch (message)
                {
                    case MvpMsgs.LoadServices:
                    case MvpMsgs.CurrentSessionChanged:
                    case MvpMsgs.SessionResultChanged:
                    case MvpMsgs.ApplicationReady:
                    case MvpMsgs.TransponderChanged:
                    case MvpMsgs.ReplayStateChanged:
                        {
                            // A rebuild runs on a pool thread so message dispatch is not blocked;
                            // concurrent rebuilds queue up on viewModelLock.
                            Task.Run(OnRefreshViewModelMessages);
                            break;
                        }

                    case MvpMsgs.ConfigEpcObliation:
                    case MvpMsgs.CarManagerReady:
                        {
                            Task.Run(OnRefreshTeamCars);
                            break;
                        }

                    case MvpMsgs.SetRaceMessages:
                        {
                            // A payload of another type becomes null here and the message is
                            // ignored.
                            WcfMsgSetRaceMessages.Results responce = args as WcfMsgSetRaceMessages.Results;
                            if (responce == null || responce.RaceMessages.IsNullOrEmpty())
                            {
                                return;
                            }

                            RaceMessageViewModel lastAddedViewModel = null;
                            // The session is read once, and messages for any other session in the
                            // reply are skipped.
                            long sessionId = Mdl.SrvContextSelector.CurrentSessionId;
                            
                            lock (viewModelLock)
                            {
                                // Ordering by Id makes lastAddedViewModel the new message with the
                                // highest Id: if a reply holds ids 9 and 4 and 4 is already
                                // listed, only 9 is added and announced.
                                foreach (RaceMessage raceMessage in responce.RaceMessages.OrderBy(e => e.Id))
                                {
                                    if (raceMessage.SessionId != sessionId)
                                    {
                                        continue;
                                    }

                                    // The Id check keeps a message from appearing twice when a
                                    // reply repeats one already shown.
                                    RaceMessageViewModel vm = viewModelMessages.FirstOrDefault(e => e.Id == raceMessage.Id);
                                    if (vm == null)
                                    {
                                        vm = GetViewModel(raceMessage);
                                        viewModelMessages.Add(vm);
                                        lastAddedViewModel = vm;
                                    }
                                }
                            }

                            // The announcement goes out only when something new was added, and
                            // after the lock is released.
                            if (lastAddedViewModel != null)
                            {
                                Mdl.SendMvpMsg(MvpMsgs.LastRaceMessage, lastAddedViewModel); 
                            }
                            break;
                        }

                    case MvpMsgs.DeleteRaceMessages:
                        {
                            WcfMsgDeleteRaceMessages.Results responce = args as WcfMsgDeleteRaceMessages.Results;
                            if(responce == null || responce.RaceMessages.IsNullOrEmpty())
                            {
                                return;
                            }

                            lock (viewModelLock)
                            {
                                // Loops over a copy because removing from the list while
                                // enumerating it would throw.
                                foreach (RaceMessageViewModel viewModel in viewModelMessages.ToArray())
                                {
                                    if (responce.RaceMessages.Contains(viewModel.Id))
                                    {
                                        viewModelMessages.Remove(viewModel);
                                    }
                                }
                            }
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                // Any failure in a handler is logged with its message only, and the event is
                // dropped.
                Logger.Warn("ServiceRaceMessage: OnMvpMsgreceived: " + ex.Message);
            }
        }

        public RaceMessageViewModel GetLastRaceMessage(long sessionId, bool useRaceTimeFilter = true)
        {
            try
            {
                // Non-positive session ids are treated as no session.
                if(sessionId <= 0)
                {
                    return null;
                }

                IEnumerable<RaceMessage> messages = GetAllRaceMessages(sessionId, useRaceTimeFilter);
                if (messages.IsNullOrEmpty())
                {
                    return null;
                }

                RaceMessage lastMessage = null;
                // Linear scan for the greatest PassingTime; the strict comparison keeps the first
                // of equal times, so times 100, 300, 300 select the first 300.
                foreach(RaceMessage message in messages)
                {
                    if(lastMessage == null)
                    {
                        lastMessage = message;
                    }
                    else
                    {
                        if(lastMessage.PassingTime < message.PassingTime)
                        {
                            lastMessage = message;
                        }
                    }
                }

                if (lastMessage == null)
                {
                    return null;
                }
                // Returns a newly built view model, not the instance held in ViewModelMessages.
                return GetViewModel(lastMessage);
            }
            catch(Exception ex)
            {
                Logger.Warn("ServiceRaceMessage: GetLastRaceMessage: " + ex.Message);
            }

            return null;
        }

        /// <summary>
        /// Full rebuild: clears the list, reloads keywords and cars, then adds every filtered
        /// message for the current session.
        /// </summary>
        private void RefreshViewModelMessages()
        {
            RaceMessageViewModel lastAddedViewModel = null;
            bool lastViewModelChanged = false;
            try
            {
                lock (viewModelLock)
                {
                    // Clearing happens before the session check, so with no session the list is
                    // left empty.
                    viewModelMessages.Clear();

                    long sessionId = Mdl.SrvContextSelector.CurrentSessionId;
                    if (sessionId <= 0)
                    {
                        // Returning here leaves lastViewModelChanged false, so no LastRaceMessage
                        // is sent.
                        return;
                    }

                    LoadKeywords();
                    // Called while viewModelLock is held; it takes carsLock inside, which matches
                    // the lock order GetViewModel uses.
                    RefreshTeamCars();
                    // From this point the finally block always announces, sending null when the
                    // session has no messages or the load fails before any add.
                    lastViewModelChanged = true;
                    IEnumerable<RaceMessage> raceMessages = GetAllRaceMessages(sessionId);
                    if (raceMessages.IsNullOrEmpty())
                    {
                        return;
                    }

                    // In Id order the announced view model is the one with the highest Id, which
                    // can differ from GetLastRaceMessage's choice by PassingTime.
                    foreach (RaceMessage raceMessage in raceMessages.OrderBy(e => e.Id))
                    {
                        RaceMessageViewModel vm = GetViewModel(raceMessage);
                        viewModelMessages.Add(vm);
                        lastAddedViewModel = vm;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Warn("ServiceRaceMessage: RefreshViewModelMessages: " + ex.Message);
            }
            finally
            {
                if (lastViewModelChanged)
                {
                    Mdl.SendMvpMsg(MvpMsgs.LastRaceMessage, lastAddedViewModel);
                }
            }
        }

        /// <summary>
        /// PassingTime is divided by 1000 before the Unix-timestamp conversion and then shown in
        /// local time. A negative RaceTime gives a null RaceTime. Each flag is true when the
        /// upper-cased message contains any keyword of its list, so one message can carry several
        /// flags.
        /// </summary>
        private RaceMessageViewModel GetViewModel(RaceMessage e)
        {
            RaceMessageViewModel vm = new RaceMessageViewModel()
            {
                Id = e.Id,
                SessionId = e.SessionId,
                Message = e.Message,
                PassingTime = AtomConverter.UnixTimeStampToDateTime(e.PassingTime / 1000).UtcToLocal(),
                RaceTime = e.RaceTime < 0 ? null : AtomConverter.DoubleMsToTimeSpan(e.RaceTime),
                IsGreen = greenKeywords?.Any(x => e.Message.ToUpper().Contains(x)) ?? false,
                IsYellow = yellowKeywords?.Any(x => e.Message.ToUpper().Contains(x)) ?? false,
                IsRed = redKeywords?.Any(x => e.Message.ToUpper().Contains(x)) ?? false,
                IsCheckered = checkeredFlagKeywords?.Any(x => e.Message.ToUpper().Contains(x)) ?? false,
                IsFcy = fcyKeywords?.Any(x => e.Message.ToUpper().Contains(x)) ?? false,
                IsSafetyCar = safetyCarKeywords?.Any(x => e.Message.ToUpper().Contains(x)) ?? false,
            };

            // With no car keywords configured, every message is checked against the car lists;
            // otherwise only messages containing at least one car keyword are.
            if (carKeywords.IsNullOrEmpty() || carKeywords.Any(e => vm.Message.ToUpper().Contains(e)))
            {
                // Words come from splitting on spaces, tabs and line breaks after special
                // characters are turned into spaces; empty pieces are dropped.
                IEnumerable<string> messageWords = Regex.Split(RemoveMessageSpecialCharacters(vm.Message), "[ \t\n\r]").Where(e => !e.IsNullOrEmpty());
                if (!messageWords.IsNullOrEmpty())
                {
                    bool flagIsInMyTeam = false;
                    bool flagIsEnemy = false;

                    // Intersect compares whole words with exact, case-sensitive string equality:
                    // with car keyword CAR, the message CAR 12 slow sets IsInMyTeam when the team
                    // list contains 12.
                    lock (carsLock)
                    {
                        if (messageWords.Intersect(myTeamCars).Any())
                        {
                            flagIsInMyTeam = true;
                        }
                        else if (messageWords.Intersect(enemyCars).Any())
                        {
                            flagIsEnemy = true;
                        }
                    }

                    // A team match wins over an enemy match, so at most one of the two flags is
                    // set.
                    if (flagIsInMyTeam)
                    {
                        vm.IsInMyTeam = true;
                    }
                    else if (flagIsEnemy)
                    {
                        vm.IsEnemyToFollow = true;
                    }
                }
            }

            return vm;
        }

        private void LoadKeywords()
        {
            LorroRixClientConfig config = Mdl.ConfigMng.GetValue();
            // Entries are split on commas and semicolons, empty entries dropped and the rest
            // upper-cased without trimming: Green, GO gives GREEN and a space followed by GO. A
            // missing setting gives an empty array.
            greenKeywords = config.GreenKeywords?.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)?.Select(e => e.ToUpper())?.ToArray() ?? Array.Empty<string>();
            yellowKeywords = config.YellowKeywords?.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)?.Select(e => e.ToUpper())?.ToArray() ?? Array.Empty<string>();
            redKeywords = config.RedKeywords?.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)?.Select(e => e.ToUpper())?.ToArray() ?? Array.Empty<string>();
            checkeredFlagKeywords = config.CheckeredFlagKeywords?.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)?.Select(e => e.ToUpper())?.ToArray() ?? Array.Empty<string>();
            fcyKeywords = config.FcyKeywords?.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)?.Select(e => e.ToUpper())?.ToArray() ?? Array.Empty<string>();
            safetyCarKeywords = config.SafetyCarKeywords?.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)?.Select(e => e.ToUpper())?.ToArray() ?? Array.Empty<string>();
            carKeywords = config.CarKeywords?.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)?.Select(e => e.ToUpper())?.ToArray() ?? Array.Empty<string>();
        }

        private void RefreshTeamCars()
        {
            // Both lists are replaced under one lock, so readers never see one list updated and
            // the other not.
            lock (carsLock)
            {
                myTeamCars.Clear();
                // Cars are looked up for the event currently selected, not for the session.
                myTeamCars.AddRange(Mdl.CarManager.GetAllCarsInMyTeamEvent(Mdl.SrvContextSelector.CurrentEventId));
                enemyCars.Clear();
                enemyCars.AddRange(Mdl.CarManager.GetAllCarsEnemyEvent(Mdl.SrvContextSelector.CurrentEventId));
            }
        }

        private string RemoveMessageSpecialCharacters(string e)
        {
            // Null or whitespace-only text is returned unchanged.
            if (string.IsNullOrWhiteSpace(e))
            {
                return e;
            }

            try
            {
                // Matches become spaces, not nothing, so a character between two numbers still
                // splits them into separate words: 12!13 gives the words 12 and 13.
                return specialCharactersRegex.Replace(e, " ");
            }
            catch (Exception ex)
            {
                Logger.Warn("ServiceRaceMessage: RemoveMessageSpecialCharacters: " + ex.Message);
                // On failure the original text is used, so word matching still runs on it.
                return e;
            }
        }

        /// <summary>
        /// Passed to Task.Run as the entry point for a full rebuild.
        /// </summary>
        private void OnRefreshViewModelMessages()
        {
            RefreshViewModelMessages();
        }

        /// <summary>
        /// Passed to Task.Run to reload the car lists without rebuilding any view models.
        /// </summary>
        private void OnRefreshTeamCars()
        {
            RefreshTeamCars();
        }
    }
}
