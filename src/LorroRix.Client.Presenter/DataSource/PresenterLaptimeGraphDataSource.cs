using System.Collections.Generic;

using LorroRix.Client.IView.View;
using LorroRix.Client.IService.Service;
using LorroRix.Client.ModelMetier.Service.ObjectDataSource;
using LorroRix.StaticData;



namespace LorroRix.Client.Presenter.DataSource
{
    /// <summary>
    /// DataSource du graphique des temps au tour pour le client
    /// </summary>
    public class PresenterLaptimeGraphDataSource : LaptimeGraphDataSource
    {
        /// <summary>
        /// Null until InitServices; SetScales, XAxisLastScale and GetLocalSelection all depend on
        /// it.
        /// </summary>
        private IViewLaptimeGraph _vw;
        /// <summary>
        /// CTOR
        /// </summary>
        public PresenterLaptimeGraphDataSource() : base()
        {  
        }

        /// <summary>
        /// Echelle maximale de l'axe X
        /// </summary>
        public override double? XAxisLastScale { get => _vw.XAxisLastScale; }

        /// <summary>
        /// Initialisation des services
        /// </summary>
        /// <param name="aView"></param>
        /// <param name="srvCtx"></param>
        /// <param name="srvTimes"></param>
        /// <param name="srvCar"></param>
        /// <param name="srvEventSession"></param>
        /// <param name="srvCarSelection"></param>
        /// <param name="srvTrack"></param>
        /// <param name="srvClass"></param>
        public void InitServices(IViewLaptimeGraph aView, IServiceContextSelector srvCtx, IServiceTimes srvTimes, IServiceCarDriver srvCar, IServiceEventSession srvEventSession, IServiceCarSelection srvCarSelection, IServiceTrack srvTrack, IServiceClass srvClass)
        {
            // The lap time chart adds track and class services to the common set.
            base.InitServices(srvCtx, srvTimes, srvCar, srvEventSession, srvCarSelection, srvTrack, srvClass);
            // The view must be set before the chart asks for scales or selection, as every
            // override reads _vw unguarded.
            _vw = aView;
        }

        /// <summary>
        /// Récupération des voitures sélectionnées localement
        /// </summary>
        /// <returns></returns>

        public override List<string> GetLocalSelection()
        {
            return _vw.GetLocalSelection();
        }

        /// <summary>
        /// Définition des échelles
        /// </summary>
        public override void SetScales()
        {
            // Exactly one of the first four flags is true when SelectedXAxisType is one of these
            // four axis types, and none if it is another. The last two flags come from the
            // selected time type, speed versus lap time.
            _vw.SetScales(
                SelectedXAxisType == AxisType.RaceTime, 
                SelectedXAxisType == AxisType.TimeOfTheDay, 
                SelectedXAxisType == AxisType.LapNumber, 
                SelectedXAxisType == AxisType.RaisingAverage,
                IsSelectedTimeTypeSpeed(),
                IsSelectedTimeTypeLapTime());
        }

    }
}
