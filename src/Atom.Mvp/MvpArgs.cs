using System;

namespace Atom.Mvp
{
    public class MvpArgs
    {
        #region instance & threading risk
        private static MvpArgs _instance = null;
        private static readonly object Padlock = new object();
        #endregion
        #region variables
        private string[] _args;
        #endregion
        #region constructeurs
        private MvpArgs()
        {
        }
        #endregion
        #region proprietes
        /// <summary>
        /// The getter hands out a copy, so callers cannot change the stored arguments through the
        /// returned array.
        /// </summary>
        public string[] Args
        {
            get
            {
                lock (Padlock)
                {
                    if (null != _args)
                    {
                        return (string[])_args.Clone();
                    }
                    return null;
                }
            }
            set
            {
                lock (Padlock)
                {
                    _args = value;
                }
            }
        }
        #endregion
        #region methodes
        /// <summary>
        /// Don't forget that this class is a singleton, therefore must <b>only be accessed by the static GetInstance method</b>.
        /// </summary>
        /// <returns>An instance of the MvpArgs class.</returns>
        public static MvpArgs GetInstance()
        {
            lock (Padlock)
            {
                if (null == _instance)
                {
                    _instance = new MvpArgs();
                }
                return _instance;
            }
        }
        /// <summary>
        /// Retourne l'argument complet correspondant a la valeur
        /// </summary>
        /// <param name="valeur"></param>
        /// <returns></returns>
        public string GetArgument(string valeur)
        {
            lock (Padlock)
            {
                // This throws when Args was never set, unlike GetParameter, which returns null in
                // that case.
                for (int i = 0; i < _args.Length; i++)
                {
                    // Matching is by prefix and case-sensitive, so "test" also matches
                    // "testClient"; the first match wins.
                    if (_args[i].StartsWith(valeur))
                    {
                        return _args[i];
                    }
                }
                return null;
            }
        }
        /// <summary>
        /// retourne True si le programme a ??t?? lanc?? avec l'options specifi?? en param??tre
        /// </summary>
        /// <param name="valeur">Le param??tre testClient</param>
        /// <returns></returns>
        public bool ContainsArgument(string valeur)
        {
            // A prefix match is enough, so this is true for any argument that starts with valeur.
            return !(GetIndexArgument(valeur) == (-1));
        }

        /// <summary>
        /// retourn l'argument de l'option sp??cifi??e en param??tre ou null si le programme
        /// n'a pas ??t?? lanc?? avec l'option. Par ex: MvpArgs.GetInstance().GetParameter("testClient")
        /// pour un lancement  MonApp.exe testClient truc
        /// Retourne donc la string "truc"
        /// </summary>
        /// <param name="option">le param??tre. Dans l'exemple ci-dessus testClient</param>
        /// <returns></returns>
        public string GetParameter(string option)
        {
            return GetParameter(option, 0);
        }

        /// <summary>
        /// retourn l'argument de l'option sp??cifi??e en param??tre ou null si le programme
        /// n'a pas ??t?? lanc?? avec l'option.
        /// </summary>
        /// <param name="option"></param>
        /// <param name="paramIndex"></param>
        /// <returns></returns>
        public string GetParameter(string option, int paramIndex)
        {
            string retour = null;
            if (_args != null)
            {
                int index = GetIndexArgument(option);
                // The value sits paramIndex+1 places after the option. For args
                // {"testClient","a","b"}, paramIndex 1 gives "b", and paramIndex 2 gives null
                // because 3 is not less than 3.
                if (index >= 0 &&
                    index + paramIndex + 1 < _args.Length)
                {
                    retour = _args[index + paramIndex + 1];
                }
            }
            return retour;
        }

        /// <summary>
        /// Methode qui retourne if help est positionn?? lorsque on l'appelle en ligne de commande
        /// exemple : MonApp.exe help    ou   MonApp.exe --help   ou   MonApp.exe -help
        /// </summary>
        /// <returns></returns>
        public bool IsHelpAsked()
        {
            // Like GetArgument, this throws when Args was never set.
            foreach (string arg in _args)
            {
                string ca = arg.ToUpperInvariant();
                if (ca == "HELP" || ca == "-HELP" || ca == "--HELP")
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Unlike GetArgument, this runs without taking Padlock.
        /// </summary>
        protected int GetIndexArgument(string valeur)
        {
            if (_args == null) { return -1; }
            for (int i = 0; i < _args.Length; i++)
            {
                if (_args[i].StartsWith(valeur))
                {
                    return i;
                }
            }
            return -1;
        }
        #endregion
    }//End Class MvpArgs 
}//End Namespace Atom.Mvp
