/*
 * Stores video stream sequences in a concurrent dictionary keyed by a string built from the stream
 * id and the sequence id.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

using Atom.Mvp;

using LorroRix.Client.IService.DataManager;
using LorroRix.ObjectData;

namespace LorroRix.Client.ModelMetier.DataManager
{
    public sealed class VideoStreamSequenceManager : DataManagerConcurrentDictionnaryReadOnly<string, VideoStreamSequence>, IVideoStreamSequenceManager
    {
        public VideoStreamSequenceManager() : base()
        {
        }

        #region IVideoStreamSequenceManager membres

        public IEnumerable<VideoStreamSequence> GetAllVideoStreamSequences()
        {
            return Values ?? Array.Empty<VideoStreamSequence>();
        }

        public void SetVideoStreamSequence(VideoStreamSequence item)
        {
            if (item == null)
            {
                return;
            }

            // The key joins both ids with a pipe, so stream 12 and sequence 4 give "12|4".
            // DeleteVideoStreamSequence builds the key the same way, so the two formats must
            // change together.
            AddValue($"{item.VideoStreamId}|{item.SequenceId}", item);
        }

        public void DeleteVideoStreamSequence(VideoStreamSequence item)
        { 
            DeleteValue($"{item.VideoStreamId}|{item.SequenceId}");
        }

        #endregion
    }
}
