using System.Collections.Generic;

using LorroRix.Client.IService.Service;
using LorroRix.Client.IView.View;
using LorroRix.Client.ModelMetier.Service.ObjectDataSource;



namespace LorroRix.Client.Presenter.DataSource
{
	/// <summary>
	/// DataSource du graphique de relais pour le client
	/// </summary>
	public  class PresenterStintGraphDataSource : StintGraphDataSource
    {
        private IViewStintGraph _vw;
        /// <summary>
        /// CTOR
        /// </summary>
        public PresenterStintGraphDataSource() : base()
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
        /// <param name="srvCalculation"></param>
        public void InitServices(IViewStintGraph aView, IServiceContextSelector srvCtx, IServiceTimes srvTimes, IServiceCarDriver srvCar, IServiceEventSession srvEventSession, IServiceCarSelection srvCarSelection, IServiceCalculation srvCalculation)
        {
            // The stint chart adds the calculation service to the common set.
            base.InitServices(srvCtx, srvTimes, srvCar, srvEventSession, srvCarSelection, srvCalculation);
            // Assigned after the base call; members reading _vw throw until then.
            _vw = aView;
        }
        /// <summary>
        /// Récupération des voitures sélectionnées localement
        /// </summary>
        /// <returns></returns>
        public override List<string> GetLocalSelection()
        {
            // Returns the stint screen's own car list, not the shared selection.
            return _vw.GetLocalSelection();
        }

        /// <summary>
        /// Définition des échelles
        /// </summary>
        public override void SetScales()
        {
            // The stint screen only needs to know whether the selected value type is numeric to
            // choose its axis scale.
            _vw.SetScales(IsSelectedValueTypeNumeric());
        }

    }
}
