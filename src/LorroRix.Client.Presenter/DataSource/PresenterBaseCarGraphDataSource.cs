using System.Collections.Generic;

using LorroRix.Client.IService.Service;
using LorroRix.Client.IView.View;
using LorroRix.Client.ModelMetier.Service.ObjectDataSource;



namespace LorroRix.Client.Presenter.DataSource
{
	/// <summary>
	/// DataSource de base pour les graphiques de voitures
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public abstract class PresenterBaseCarGraphDataSource<T> : CarGraphDataSourceBase where T : class, IViewBaseCarGraph
    {
        /// <summary>
        /// Vue du graphique
        /// </summary>
        T _vw;

        /// <summary>
        /// CTOR
        /// </summary>
        public PresenterBaseCarGraphDataSource() : base()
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
        public void InitServices(T aView, IServiceContextSelector srvCtx, IServiceTimes srvTimes, IServiceCarDriver srvCar, IServiceEventSession srvEventSession, IServiceCarSelection srvCarSelection)
        {
            // The base receives the shared services first; the view is stored after it, so until
            // this method runs _vw is null and XAxisLastScale or GetLocalSelection would throw.
            base.InitServices(srvCtx, srvTimes, srvCar, srvEventSession, srvCarSelection);
            _vw = aView;
        }

        /// <summary>
        /// Récupération des voitures sélectionnées localement
        /// </summary>
        /// <returns></returns>
        public override List<string> GetLocalSelection()
        {
            // The selection comes from the screen itself, so each chart keeps its own list of cars
            // instead of the shared selection service's.
            return _vw.GetLocalSelection();
        }
    }
}
