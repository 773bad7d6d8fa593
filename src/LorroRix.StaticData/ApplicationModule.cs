using System;

namespace LorroRix.StaticData
{
    /// <summary>
    /// Ids of the licensed modules of the application.
    /// </summary>
    public static class ApplicationModule
    {
        /// <summary>
        /// WRX module: its licence gives the number of users allowed.
        /// </summary>
        public static readonly Guid LorroRixWrxId = new Guid("5d6f0a2e-7c41-4b8e-9a53-2f1e8c0b7d94");
    }
}
