using System;

namespace Atom.Mvp
{
    /// <summary>
    /// Le type d'une vue contient tout ce qui concerne une vue (association entre une vue et un présentateur)
    /// </summary>
    public class ViewType
    {
        private string path;
        private Type typeOfView;
        private Type typeOfIView;
        private Type typeOfPresenter;
        private bool hasPresenter = true;

        /// <summary>
        /// Stores the view, interface and presenter types; HasPresenter is true.
        /// </summary>
        public ViewType(string pathOfView, Type typeOfView, Type typeOfIView, Type typeOfPresenter)
        {
            this.path = pathOfView;
            this.typeOfView = typeOfView;
            this.typeOfIView = typeOfIView;
            this.typeOfPresenter = typeOfPresenter;
            this.hasPresenter = true;
        }

        /// <summary>
        /// View without a presenter: the interface and presenter types are null and HasPresenter is
        /// false.
        /// </summary>
        public ViewType(string pathOfView, Type typeOfView)
        {
            this.path = pathOfView;
            this.typeOfView = typeOfView;
            this.typeOfIView = null;
            this.typeOfPresenter = null;
            this.hasPresenter = false;
        }

        public string Path { get { return this.path; } set { this.path = value; } }

        /// <summary>
        /// Le type de la classe implementant IView
        /// </summary>
        public Type TypeOfView { get { return this.typeOfView; } set { this.typeOfView = value; } }

        /// <summary>
        /// Le type de l'interface décrivant la classe IView
        /// </summary>
        public Type IViewType { get { return this.typeOfIView; } set { this.typeOfIView = value; } }

        /// <summary>
        /// Le type de la classe présentateur
        /// </summary>
        public Type PresenterType { get { return this.typeOfPresenter; } set { this.typeOfPresenter = value; } }

        /// <summary>
        /// indique la presence d'un presenteur
        /// si false, c'est Simple
        /// </summary>
        public bool HasPresenter { get { return this.hasPresenter; } set { this.hasPresenter = value; } }
    }
}
