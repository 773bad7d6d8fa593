/*
 * Stores a text messages view's saved state: selector and follow switches, three message-kind
 * filters, a selected-item list and a tag string. Clone copies the flags, shares the immutable tag
 * string and gives the clone its own array of selected items.
 */
using Atom.Core.Persistence;

namespace LorroRix.Client.ObjectData.PersistenceData
{
    public class ViewTextMessagesPersistenceData : AtomPersistenceData
    {
        public ViewTextMessagesPersistenceData() { }


        public bool ShowSelector { get; set; }

        public bool FollowRacetime { get; set; }

        /// <summary>
        /// ShowNormal, ShowUrgent and ShowFollow all start true, so a new instance shows these
        /// three until they are set to false.
        /// </summary>
        public bool ShowNormal { get; set; } = true;

        public bool ShowUrgent { get; set; } = true;

        public bool ShowFollow { get; set; } = true;

        public string[] Selected { get; set; }

        public string ShowTags { get; set; }


        public override object Clone()
        {
            ViewTextMessagesPersistenceData d = new ViewTextMessagesPersistenceData()
            {
                ShowSelector = ShowSelector,
                FollowRacetime = FollowRacetime,
                ShowNormal = ShowNormal,
                ShowUrgent = ShowUrgent,
                ShowFollow = ShowFollow,
                ShowTags = ShowTags?.Clone() as string,
            };

            // The selection is copied into a new array so later edits stay separate; null is
            // preserved.
            if (Selected != null)
            {
                d.Selected = new string[Selected.Length];
                Selected.CopyTo(d.Selected, 0);
            }
            else
            {
                d.Selected = null;
            }

            return d;
        }
    }
}
