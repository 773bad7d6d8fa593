using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.ModelMetier.ClientRequestTask;

/// <summary>
/// Gathers extrapolated laps of one session by going through every car of the session's event.
/// </summary>
public class CrtGetExtrapolatedLaps : MvpClientRequestTask<LorroRixModel, WcfMsgGetExtrapolatedLaps>
{
    public CrtGetExtrapolatedLaps(WcfMsgGetExtrapolatedLaps msg) : base(msg)
    {
    }

    protected override void ExecuteTask()
    {
        try
        {
            long sessionId = Msg.Arg.SessionId;

            // 1. On récupère la session pour connaître l'event associé
            Session session = Mdl.SrvEventSession.GetSession(sessionId);
            // An unknown session gives a result with a null lap list, not an empty one.
            if (session == null)
            {
                Msg.Result = new WcfMsgGetExtrapolatedLaps.Results(sessionId, null);
                return;
            }

            // 2. On récupère toutes les voitures liées à cet EventId
            var cars = Mdl.SrvCarDriver.GetAllCars(session.EventId);
            // An event without cars also gives a null lap list.
            if (cars.IsNullOrEmpty())
            {
                Msg.Result = new WcfMsgGetExtrapolatedLaps.Results(sessionId, null);
                return;
            }

            // 3. On agrège les laps extrapolés en mémoire
            var allLaps = new List<LorroRix.ObjectData.Calculation.LapExtrapolated>();
            foreach (var car in cars)
            {
                // The manager is keyed by car only, so a car's laps can span several sessions.
                var carLaps = Mdl.LapExtrapolatedManager.GetExtrapolatedLaps(car.Id);
                // On filtre strictement pour ne garder que ceux de la session demandée
                if (!carLaps.IsNullOrEmpty())
                {
                    // Null entries are dropped too, because a null element fails the comparison
                    // through the null-conditional.
                    allLaps.AddRange(carLaps.Where(x => x?.SessionId == sessionId));
                }
            }

            // 4. On renvoie le wrapper avec les données trouvées
            Msg.Result = new WcfMsgGetExtrapolatedLaps.Results(sessionId, allLaps);
        }
        catch (Exception ex)
        {
            // A failure leaves Result unassigned, even after the early replies above.
            Mdl.Logger.Warn($"{GetType().Name}: {ex.Message}");
        }
    }
}
