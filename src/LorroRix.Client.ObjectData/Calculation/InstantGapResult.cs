using LorroRix.Client.ObjectData;
using System;

namespace LorroRix.Client.ObjectData.Calculation
{
	/// <summary>
	/// Instant gaps result container.
	/// </summary>
	public class InstantGapResult : System.ICloneable
    {
		/// <summary>
		/// Ctor
		/// </summary>
		/// <param name="carId"></param>
		/// <param name="gapWithRefCar"></param>
		/// <param name="isGapWithRefCarValid"></param>
		/// <param name="gapWithFrontCar"></param>
		/// <param name="gapWithFollowingCar"></param>
		/// <param name="categoryGapWithRefCar"></param>
		/// <param name="categoryGapWithFrontCar"></param>
		/// <param name="categoryGapWithFollowingCar"></param>
		public InstantGapResult(long carId, double gapWithRefCar, bool isGapWithRefCarValid, double gapWithFrontCar, double gapWithFollowingCar, double categoryGapWithRefCar, double categoryGapWithFrontCar, double categoryGapWithFollowingCar)
		{
			this.CarId = carId;
			this.GapWithRefCar = gapWithRefCar;
			this.IsGapWithRefCarValid = isGapWithRefCarValid;
			this.GapWithFrontCar = gapWithFrontCar;
			this.GapWithFollowingCar = gapWithFollowingCar;
			this.CategoryGapWithRefCar = categoryGapWithRefCar;
			this.CategoryGapWithFrontCar = categoryGapWithFrontCar;
			this.CategoryGapWithFollowingCar = categoryGapWithFollowingCar;
		}

        /// <summary>
        /// Car id.
        /// </summary>
        public long CarId { get; private set; }

        /// <summary>
        /// Gap with reference car.
        /// </summary>
        public double GapWithRefCar { get; private set; }

        /// <summary>
        /// Flag indicating if gap of driver and reference car is valid.
        /// </summary>
        public bool IsGapWithRefCarValid { get; private set; }

        /// <summary>
        /// Gap with front car.
        /// </summary>
        public double GapWithFrontCar { get; private set; }

        /// <summary>
        /// Gap with following car.
        /// </summary>
        public double GapWithFollowingCar { get; private set; }

		/// <summary>
		/// Gap with category reference car.
		/// </summary>
		public double CategoryGapWithRefCar { get; private set; }

		/// <summary>
		/// Gap with category front car.
		/// </summary>
		public double CategoryGapWithFrontCar { get; private set; }

		/// <summary>
		/// Gap with category following car.
		/// </summary>
		public double CategoryGapWithFollowingCar { get; private set; }

		/// <summary>
		/// Update gap with front car and following car.
		/// </summary>
		/// <param name="gapWithFrontCar"></param>
		/// <param name="gapWithFollowingCar"></param>
		public void SetFrontAndFollowingGaps(double gapWithFrontCar, double gapWithFollowingCar, double categoryGapWithFrontCar, double categoryGapWithFollowingCar)
		{
			this.GapWithFrontCar = gapWithFrontCar;
			this.GapWithFollowingCar = gapWithFollowingCar;
			this.CategoryGapWithFrontCar = categoryGapWithFrontCar;
			this.CategoryGapWithFollowingCar = categoryGapWithFollowingCar;
		}

		/// <summary>
		/// Implicit clone of object.
		/// </summary>
		/// <returns></returns>
		public object Clone()
		{
			// All members are value types, so this copy shares no state with the original.
			return new InstantGapResult(this.CarId, this.GapWithRefCar, this.IsGapWithRefCarValid, this.GapWithFrontCar, this.GapWithFollowingCar, this.CategoryGapWithRefCar, this.CategoryGapWithFrontCar, this.CategoryGapWithFollowingCar);
		}
	}
}
