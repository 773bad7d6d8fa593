/*
 * Edits a text message's text, flags and tags, then writes them onto the stored message and sends
 * it to the text-message service. Refresh binds the view model passed as Param and fills AllTags
 * with the non-blank tags known for the current session, sorted. It also splits the message's
 * space-separated Tags string into SelectedTags. AddNewTag merges typed tags into both lists, and
 * Save joins the selection back into one string. A play command forwards the current message in an
 * MVP message whenever no save is running.
 */
namespace LorroRix.Client.Presenter
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Input;

    using Atom.Core;
    using Atom.Mvp;
    using Atom.Mvp.Wpf;
    using LorroRix.ObjectData;
    using LorroRix.Client.IView.Presenter;
    using LorroRix.Client.IView.View;
    using LorroRix.Client.IService.Service;
    using LorroRix.Client.ObjectData.ViewModel;
    using static LorroRix.Client.Presenter.PresenterMsg;

    public class PresenterEditTextMessage : PresenterBaseWpf<IViewEditTextMessage>, IPresenterEditTextMessage
    {
        private readonly IServiceTextMessage mSrvTxtMsg;
        private readonly IServiceContextSelector mSrvContextSelector;
        /// <summary>
        /// Tags offered to the view, each wrapped in a one-item Tuple; rebuilt on each Refresh.
        /// </summary>
        private readonly CrossThreadBindingList<Tuple<String>> mListTags = new CrossThreadBindingList<Tuple<String>>();

        private Boolean mHasChanges = false;
        private TextMessageViewModel mCurrentTextMessage;
        /// <summary>
        /// Tags chosen for this message, joined with spaces by Save.
        /// </summary>
        private List<string> mListTagsCurrent = new List<string>();
        private ICommand mCommandSave;
        private ICommand mCommandPlay;

        public PresenterEditTextMessage(IViewEditTextMessage aView, IServiceTextMessage srvTextMessage, IServiceContextSelector srvContextSelector) : base(aView)
        {
            mSrvTxtMsg = srvTextMessage;
            mSrvContextSelector = srvContextSelector;
        }

        public Boolean HasChanges { get { return mHasChanges; } set { mHasChanges = value; OnPropertyChanged("HasChanges"); } }

        public TextMessageViewModel TextMessage { get { return mCurrentTextMessage; } set { mCurrentTextMessage = value; OnPropertyChanged("TextMessage"); } }

        public CrossThreadBindingList<Tuple<String>> AllTags { get { return mListTags; } }

        public List<string> SelectedTags
        {
            get { return mListTagsCurrent; }
            set
            {
                // Only a new list reference raises the notification.
                if (mListTagsCurrent != value)
                {
                    mListTagsCurrent = value;
                    OnPropertyChanged("SelectedTags");
                }
            }
        }

        public ICommand CmdSave { get { return mCommandSave ?? (mCommandSave = new RelayCommand(SaveAction, SaveCanAction)); } }
        public ICommand CmdPlay { get { return mCommandPlay ?? (mCommandPlay = new RelayCommand(PlayAction, PlayCanAction)); } }

        #region ----- Methodes -----

        public override void Refresh()
        {
            base.Refresh();

            TextMessageViewModel wItem = Param as TextMessageViewModel;
            // When Param is not a TextMessageViewModel, nothing is changed.
            if (wItem != null)
            {
                TextMessage = wItem;
                mListTags.Clear();
                IEnumerable<String> wAllTags = mSrvTxtMsg.GetAllTags(mSrvContextSelector.CurrentSessionId);
                if (!EnumerableTools.IsNullOrEmpty(wAllTags))
                {
                    // Blank tags are dropped and the rest are sorted with the default string
                    // ordering.
                    foreach (string msSTag in wAllTags.Where(t => String.IsNullOrWhiteSpace(t) == false).OrderBy(t => t))
                    {
                        mListTags.Add(new Tuple<string>(msSTag));
                    }
                }

                mListTagsCurrent.Clear();

                if (!String.IsNullOrEmpty(TextMessage.Tags))
                {
                    // Example: Tags "a  b" splits into "a", "" and "b"; the empty piece is
                    // dropped, leaving two tags.
                    foreach (String wSTag in TextMessage.Tags.Split(' ').Where(t => String.IsNullOrWhiteSpace(t) == false))
                    {
                        mListTagsCurrent.Add(wSTag);
                    }

                }

                // Refilled in place, so the reference does not change and the setter would not
                // notify.
                OnPropertyChanged("SelectedTags");
            }
        }

        public override void CloseView()
        {
            bool ignoreChanges = false;

            // The answer only counts if the callback runs before ShowConfirmationMessage returns;
            // anything but yes keeps the view open.
            if (HasChanges)
            {

                View.ShowConfirmationMessage("Non sauvegardées. Fermer?",
                                             delegate (bool yes)
                                             {
                                                 if (yes != true)
                                                 {
                                                     ignoreChanges = true;
                                                 }
                                             },
                                             (int)System.Windows.MessageBoxImage.Question, "Confirmation");
            }

            if (ignoreChanges == true)
                return;

            base.CloseView();
        }

        public void AddNewTag(String newTag)
        {
            if (!String.IsNullOrEmpty(newTag))
            {
                // Example: "Foo foo" keeps both words after Distinct, which is case-sensitive;
                // when neither is present yet, the case-insensitive checks below add "Foo" to each
                // list and skip "foo".
                IEnumerable<String> wTags = newTag.Split(' ').Where(t => String.IsNullOrWhiteSpace(t) == false).Distinct();
                foreach (string wSTag in wTags)
                {

                    if (mListTags.All(l => !l.Item1.Equals(wSTag, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        mListTags.Add(new Tuple<string>(wSTag));
                    }

                    if (mListTagsCurrent.FirstOrDefault(l => l.Equals(wSTag, StringComparison.InvariantCultureIgnoreCase)) == null)
                    {
                        mListTagsCurrent.Add(wSTag);
                    }

                }

                // Raised once after the loop, since the list changed in place.
                OnPropertyChanged("SelectedTags");
            }
        }

        private Boolean Save()
        {
            try
            {
                if (HasChanges == true)
                {
                    IsWorking = true;
                    // Example: selected ["a", " ", "b"] becomes "a b".
                    String wTags = String.Join(" ", mListTagsCurrent.Where(l => String.IsNullOrWhiteSpace(l) == false));

                    mCurrentTextMessage.Tags = wTags;
                    // The edited values go onto the message the manager returns for the same Id,
                    // and only Text, IsUrgent, IsFollow and Tags are copied over.
                    TextMessage wTxtMsg = mSrvTxtMsg.TextMsgMng.GetTextMessage(mCurrentTextMessage.Id);
                    wTxtMsg.Text = mCurrentTextMessage.Text;
                    wTxtMsg.IsUrgent = mCurrentTextMessage.IsUrgent;
                    wTxtMsg.IsFollow = mCurrentTextMessage.IsFollow;
                    wTxtMsg.Tags = mCurrentTextMessage.Tags;
                    // Envois vers le service pour traitement
                    mSrvTxtMsg.AskSetTextMessages(new TextMessage[] { wTxtMsg });

                    // Reached only when the send returned without throwing; the finally block
                    // clears IsWorking on success and failure alike.
                    HasChanges = false;
                    
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error("Live  update error: " + ex.Message);
                return false;
            }
            finally
            {
                IsWorking = false;
            }
        }

        private void SaveAction(Object aObj)
        {
            try
            {
                // The view closes only when Save succeeded; after a failure it stays open with
                // the edits, so they can be saved again.
                if (Save())
                    base.CloseView();
            }
            catch (Exception ex)
            {
                Logger.Error("Save Prats error: " + ex.Message);
            }
        }

        private Boolean SaveCanAction(Object aObj)
        {
            return HasChanges == true && IsWorking == false;
        }

        private void PlayAction(Object aObj)
        {
            // Sends the view model itself; enabled whenever no save is running, even with unsaved
            // edits.
            this.SendMvpMsg(MsgIdAskPlayTextMessage, mCurrentTextMessage);
        }

        private Boolean PlayCanAction(Object aObj)
        {
            return IsWorking == false;
        }
        #endregion


    }
}
