/*
 * Groups a view's display entries into three typed lists of fields, images and labels, serialized
 * in that order. Through ISeDisplayItemCollection the same lists are exposed as sequences of the
 * engine interface types.
 */
#pragma warning restore CS1591

namespace LorroRix.Client.WebApi.Model
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    using LorroRix.StrategyEngine.ISe.Model;

    /// <inheritdoc cref="ISeDisplayItemCollection" />
    [DataContract]
    public class DisplayItemCollection : ISeDisplayItemCollection
    {
        #region Ctor

        /// <inheritdoc cref="DisplayItemCollection" />
        public DisplayItemCollection()
        {
            // Empty lists mean callers, including the Add methods of CustomView, find a list
            // rather than null on a new collection.
            this.CustomFields = [];
            this.Images = [];
            this.Labels = [];
        }

        #endregion
        #region Properties

        /// <inheritdoc cref="ISeDisplayItemCollection.CustomFields" />
        [DataMember(Order = 1)]
        public List<DisplayFieldInformation> CustomFields { get; set; }

        /// <inheritdoc cref="ISeDisplayItemCollection.Images" />
        [DataMember(Order = 2)]
        public List<DisplayImageInformation> Images { get; set; }

        /// <inheritdoc cref="ISeDisplayItemCollection.Labels" />
        [DataMember(Order = 3)]
        public List<DisplayLabelInformation> Labels { get; set; }

        #endregion
        #region ISeDisplayItemCollection Members

        /// <summary>
        /// List covariance returns the very same list instance, so entries added later to
        /// CustomFields show up through this view too.
        /// </summary>
        IEnumerable<ISeDisplayFieldInformation> ISeDisplayItemCollection.CustomFields => this.CustomFields;

        IEnumerable<ISeDisplayImageInformation> ISeDisplayItemCollection.Images => this.Images;

        IEnumerable<ISeDisplayLabelInformation> ISeDisplayItemCollection.Labels => this.Labels;

        #endregion
    }
}
