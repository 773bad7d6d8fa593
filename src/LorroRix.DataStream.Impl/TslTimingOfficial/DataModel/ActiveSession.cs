/*
 * Subclasses Session without adding members or behaviour, so it carries exactly the same data as
 * its base.
 */
namespace LorroRix.DataStream.Impl.TslTimingOfficial.DataModel
{
    public class ActiveSession
      : Session
    {
        #region PublicConstructors
        public ActiveSession()
          : base()
        {
        }
        #endregion PublicConstructors
    }
}
