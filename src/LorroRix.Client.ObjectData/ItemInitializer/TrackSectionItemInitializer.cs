using DevExpress.Mvvm.Native;
using LorroRix.ObjectData;
using LorroRix.StaticData;
using System.Collections.Generic;
using System.Linq;

namespace LorroRix.Client.ObjectData.ItemInitializer
{
    /// <summary>
    /// Makes new sections for the track editor's section list; while no track is set, nothing is
    /// created. A new section starts where the last one of the track ends.
    /// </summary>
    public class TrackSectionItemInitializer : IInstanceInitializer
    {
        private readonly Track _track;

        public TrackSectionItemInitializer(Track aTrack)
        {
            _track = aTrack;
        }

        public IEnumerable<TypeInfo> Types => new List<TypeInfo>()
        {
            new TypeInfo(typeof(TrackSection), "New Section"),
        };

        public object CreateInstance(TypeInfo type)
        {
            if (_track == null)
                return null;

            if (type.Type != typeof(TrackSection))
                return new object();

            double start = _track.TrackSections?.Select(s => s.TrackSectionEnd).DefaultIfEmpty(0).Max() ?? 0;
            return new TrackSection()
            {
                TrackSectionName = "New",
                TrackSectionType = TrackSectionType.Section,
                TrackSectionStart = start,
                TrackSectionEnd = start,
            };
        }
    }
}
