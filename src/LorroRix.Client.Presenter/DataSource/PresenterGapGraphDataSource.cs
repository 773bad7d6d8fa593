using System.Collections.Generic;

using LorroRix.Client.IService.Service;
using LorroRix.Client.IView.View;
using LorroRix.Client.ModelMetier.Service.ObjectDataSource;



namespace LorroRix.Client.Presenter.DataSource
{
	/// <summary>
	/// DataSource du graphique des écarts pour le client
	/// </summary>
	public class PresenterGapGraphDataSource : GapGraphDataSource
    {
        /// <summary>
        /// Set only by InitServices; every override below reads through it without a null check.
        /// </summary>
        private IViewGapGraph _vw;
        /// <summary>
        /// CTOR
        /// </summary>
        public PresenterGapGraphDataSource() : base()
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
        /// <param name="srvCalcul"></param>
        /// <param name="srvClientConfig"></param>
        /// <param name="srvRaceParameters"></param>
        public void InitServices(IViewGapGraph aView, IServiceContextSelector srvCtx, IServiceTimes srvTimes, IServiceCarDriver srvCar, IServiceEventSession srvEventSession, IServiceCarSelection srvCarSelection, IServiceCalculation srvCalcul, IServiceClientConfig srvClientConfig, IServiceRaceParameters srvRaceParameters = null)
        {
            // The gap chart also needs calculation, client configuration and race parameter
            // services, which the base stores.
            base.InitServices(srvCtx, srvTimes, srvCar, srvEventSession, srvCarSelection, srvCalcul, srvClientConfig, srvRaceParameters);
            // _vw stays null until this line; reading XAxisLastScale or GetLocalSelection before
            // InitServices throws.
            _vw = aView;
        }
        /// <summary>
        /// Récupération des voitures sélectionnées localement
        /// </summary>
        /// <returns></returns>

        public override List<string> GetLocalSelection()
        {
            // Returns the gap screen's own car list, not the shared selection.
            return _vw.GetLocalSelection();
        }
    }
}
