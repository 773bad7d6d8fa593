/*
 * Subclasses Competitor without adding any members, so it only gives the type a distinct name.
 */
namespace LorroRix.DataStream.Impl.TslTimingOfficial.DataModel
{
  public class ActiveCompetitor
    : Competitor
  {
    #region PublicConstructors
    public ActiveCompetitor()
      : base()
    {
    }
    #endregion PublicConstructors
  }
}
