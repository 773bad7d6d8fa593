using System.Collections.Generic;

namespace Atom.Mvp
{
    /// <summary>
    /// Une liste de suscripteurs à un message, chaque suscripteur a accès au
    /// message pour le traiter à sa convenance.La méthode Remove a été adaptée
    /// pour supprimer de tout priorités le suscripteurs.N'importe quel suscripteur
    /// peut désabonner un autre suscripteur de n'importe quelle priorité.
    /// Aucun de liste concernant la priorité n'a le droit d'accès à la méthode
    /// Remove, il faut passer par la classe SubscriberList.
    /// La priorité est définie par l'ordre dans lequel elle sont définies dans
    /// l'énumération MsgPriority( [Before..After] ).
    /// </summary>
    public class SubscriberList : Dictionary<MsgPriority, List<IMvpMsgObject>>
    {
        /// <summary>
        /// Le message propre à la liste.
        /// </summary>
        private string message;

        /// <summary>
        /// Construit un SubscriberList à un message donné
        /// </summary>
        /// <param name="message">
        /// Le message que gère la liste.
        /// </param>
        public SubscriberList(string message)
        {
            this.message = message;
        }

        /// <summary>
        /// Removes the subscriber from every priority list, so no priority keeps a stale reference.
        /// </summary>
        public void Remove(IMvpMsgObject obj)
        {
            // Hides the key-based Dictionary.Remove for callers typed as SubscriberList; callers
            // holding the base type still reach the key-based one.
            foreach (List<IMvpMsgObject> pri in Values)
            {
                pri.Remove(obj);
            }
        }
    }
}
