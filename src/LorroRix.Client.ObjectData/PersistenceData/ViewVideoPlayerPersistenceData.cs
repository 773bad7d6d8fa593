/*
 * Keeps a video player view's chosen stream Guid and its mute flag. Both are value types, so Clone
 * copies them fully in a single object initializer.
 */
using Atom.Core.Persistence;

namespace LorroRix.Client.ObjectData.PersistenceData
{
    public class ViewVideoPlayerPersistenceData : AtomPersistenceData
    {
        private Guid _selectedVideoStream;
        private bool _isMute;

        public ViewVideoPlayerPersistenceData() { }

        public Guid SelectedVideoStream

        {
            get { return _selectedVideoStream; }
            set { _selectedVideoStream = value; }
        }

        public bool IsMute
        {
            get { return _isMute; }
            set { _isMute = value; }
        }

        public override object Clone()
        {
            // Assigning the private fields inside the initializer is enough for a full copy,
            // because no reference-type state exists.
            ViewVideoPlayerPersistenceData data = new ViewVideoPlayerPersistenceData()
            {
                _selectedVideoStream = _selectedVideoStream,
                _isMute = _isMute
            };

            return data;
        }
    }
}
