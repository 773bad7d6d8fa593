/*
 * Offers one creatable type, labelled "New Media Stream", and builds a VideoStream with a fresh id
 * and a default name. Nothing is created unless an event was given to the constructor.
 */
using DevExpress.Mvvm.Native;
using LorroRix.ObjectData;
using System;
using System.Collections.Generic;


namespace LorroRix.Client.ObjectData.ItemInitializer
{
    public class VideoStreamItemInitializer : IInstanceInitializer
    {
        private Event _event;

        public VideoStreamItemInitializer(Event ev)
        {
            _event = ev;
        }

        public IEnumerable<TypeInfo> Types => new List<TypeInfo>()
        {
            new TypeInfo(typeof(VideoStream), "New Media Stream"),
        };

        public object CreateInstance(TypeInfo type)
        {
            // Without an event the initializer returns null for every type.
            if (_event == null)
                return null;

            if (type.Type == typeof(VideoStream))
            {
                // NewGuid gives each created stream its own VideoStreamId, so two new items never
                // collide on it.
                return new VideoStream()
                {
                    // Id must be set in ViewModel
                    VideoStreamId = Guid.NewGuid(),

                    VideoStreamName = "New media stream",
                };
            }
            else
            {
                // An unknown type yields a bare object, not null.
                return new object();
            }
        }
    }
}
