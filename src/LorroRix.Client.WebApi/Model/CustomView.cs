/*
 * Describes a named view for an event whose Items collection holds field, image and label entries.
 * Through ISeCustomView, engine code reads and replaces that collection and adds entries. Each
 * engine-side object is cast to the matching concrete type before it is stored.
 */
#pragma warning restore CS1591

namespace LorroRix.Client.WebApi.Model
{
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;

    using LorroRix.StrategyEngine.ISe.Model;

    /// <inheritdoc cref="ISeCustomView" />
    [DataContract]
    public class CustomView : ISeCustomView
    {
        #region Ctor

        /// <inheritdoc cref="CustomView" />
        public CustomView()
        {
            // Starting with an empty collection lets the three Add methods store entries on a
            // freshly built view.
            this.Items = new DisplayItemCollection();
        }

        #endregion
        #region Properties

        /// <inheritdoc cref="ISeCustomView.Id" />
        [DataMember(Order = 1), Required]
        public long Id { get; set; }

        /// <inheritdoc cref="ISeCustomView.EventId" />
        [DataMember(Order = 2), Required]
        public long EventId { get; set; }

        /// <inheritdoc cref="ISeCustomView.Name" />
        [DataMember(Order = 3), Required]
        public string? Name { get; set; }

        /// <inheritdoc cref="ISeCustomView.Items" />
        [DataMember(Order = 4)]
        public DisplayItemCollection Items { get; set; }

        ISeDisplayItemCollection ISeCustomView.Items
        {
            get => this.Items;
            // The value must be a DisplayItemCollection or the cast throws InvalidCastException;
            // null passes the cast and is stored as null.
            set => this.Items = (DisplayItemCollection)value;
        }

        #endregion

        #region Methods

        void ISeCustomView.AddDisplayFieldInformation(ISeDisplayFieldInformation displayField)
        {
            // If Items or its list is null, the entry is not stored and nothing reports it; a
            // non-null argument that is not a DisplayFieldInformation makes the cast throw.
            if (this.Items?.CustomFields is not null)
                this.Items.CustomFields.Add((DisplayFieldInformation)displayField);
        }

        void ISeCustomView.AddDisplayImageInformation(ISeDisplayImageInformation displayImage)
        {
            // The same rule applies to images: nothing is stored without a list, and the argument
            // must be a DisplayImageInformation.
            if (this.Items?.Images is not null)
                this.Items.Images.Add((DisplayImageInformation)displayImage);
        }

        void ISeCustomView.AddDisplayLabelInformation(ISeDisplayLabelInformation displayLabel)
        {
            // The same rule applies to labels: nothing is stored without a list, and the argument
            // must be a DisplayLabelInformation.
            if (this.Items?.Labels is not null)
                this.Items.Labels.Add((DisplayLabelInformation)displayLabel);
        }

        #endregion
    }
}
