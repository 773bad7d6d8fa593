/*
 * Describes a driver as a data contract: ids for the driver and its car, full and short names, an
 * optional class, an ordering number, a usage flag, an optional provider id and optional
 * driving-time parameters. Its member orders run from 100 to 109 with 101 unused. The class
 * implements ISeDriver directly, and only the parameters need an explicit member.
 */
#pragma warning restore CS1591

namespace LorroRix.Client.WebApi.Model
{
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;

    /// <inheritdoc cref="StrategyEngine.ISe.Model.ISeDriver" />
    [DataContract]
    public class Driver : StrategyEngine.ISe.Model.ISeDriver
    {
        #region Properties

        /// <inheritdoc cref="StrategyEngine.ISe.Model.ISeDriver.Id" />
        [DataMember(Order = 100), Required]
        public long Id { get; set; }

        /// <inheritdoc cref="StrategyEngine.ISe.Model.ISeDriver.CarId" />
        [DataMember(Order = 102), Required]
        public long CarId { get; set; }

        /// <inheritdoc cref="StrategyEngine.ISe.Model.ISeDriver.Name" />
        [DataMember(Order = 103), Required]
        public string Name { get; set; } = null!;

        /// <inheritdoc cref="StrategyEngine.ISe.Model.ISeDriver.Class" />
        [DataMember(Order = 104)]
        public string? Class { get; set; }

        /// <inheritdoc cref="StrategyEngine.ISe.Model.ISeDriver.Order" />
        [DataMember(Order = 105), Required]
        public int Order { get; set; }

        /// <inheritdoc cref="StrategyEngine.ISe.Model.ISeDriver.IsUsed" />
        [DataMember(Order = 106), Required]
        public bool IsUsed { get; set; }

        /// <inheritdoc cref="StrategyEngine.ISe.Model.ISeDriver.ProviderId" />
        [DataMember(Order = 107)]
        public string? ProviderId { get; set; }

        /// <inheritdoc cref="StrategyEngine.ISe.Model.ISeDriver.ShortName" />
        [DataMember(Order = 108), Required]
        public string ShortName { get; set; } = null!;

        /// <inheritdoc cref="StrategyEngine.ISe.Model.ISeDriver.DriverParameters" />
        [DataMember(Order = 109)]
        public DriverParameters? DriverParameters { get; set; }

        /// <summary>
        /// This explicit member has only a getter, so engine code can read the parameters object
        /// but cannot replace it through ISeDriver. It returns the same DriverParameters instance,
        /// or null when none is set.
        /// </summary>
        StrategyEngine.ISe.Model.ISeDriverParameters? StrategyEngine.ISe.Model.ISeDriver.DriverParameters => this.DriverParameters;

        #endregion
    }
}
