using System;
using System.Collections.Generic;
using System.Linq;
using Atom.Core;
using LorroRix.Client.IService.DataManager;
using LorroRix.Client.IService.Service;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.Client.ModelMetier.Service
{
    /// <summary>
    /// Sends class list, update and delete requests to the server and reads classes from the local
    /// class manager. Local class colours are read from the client configuration.
    /// </summary>
    public class ServiceClass : Atom.Mvp.Service<LorroRixClientModel>, LorroRix.Client.IService.Service.IServiceClass
    {
        #region Constructeur

        /// <summary>
        /// Constructeur par défaut
        /// </summary>
        public ServiceClass() { }

        #endregion

        #region       Publiques / API

        /// <summary>
        /// Le gestionnaire de class
        /// </summary>
        public IClassManager ClassMng { get { return this.Mdl.ClassManager; } }

        /// <summary>
        /// Demande au serveur un message de gestion des Class
        /// </summary>
        public void AskAllclass(Int64 eventId)
        {
            try
            {
                // This only sends the request. The classes reach ClassMng later through the server
                // reply, and a send failure is logged, not thrown.
                this.Mdl.SrvWcfClient.SendWcfMsg(new WcfMsgGetAllClass(eventId));
            }
            catch (System.Exception ex)
            {
                Mdl.Logger.Warn(ex);
            }
        }

        /// <summary>
        /// Demande au serveur une mise à jour des class
        /// </summary>
        public void AskSetclass(IEnumerable<LorroRix.ObjectData.Class> aClass, String[] localClassColorChanged)
        {
            if (aClass.IsNullOrEmpty()) return;
            try
            {
                // InstanceID is sent with the update so the server can tell which client instance
                // made the change. localClassColorChanged is passed through unchecked and may be
                // null.
                this.Mdl.SrvWcfClient.SendWcfMsg(new WcfMsgSetClass(new WcfMsgSetClass.Arguments(aClass.ToArray(), Mdl.InstanceID, localClassColorChanged)));
            }
            catch (System.Exception ex)
            {
                Mdl.Logger.Warn(ex);
            }
        }

        /// <summary>
        /// Demande au serveur une suppression des class
        /// </summary>
        public void AskDeleteclass(IEnumerable<Int64> ids)
        {
            if (ids.IsNullOrEmpty()) return;
            try
            {
                var toDelete = new List<Int64>();

                foreach (var id in ids)
                {
                    var toCheck = GetClass(id);
                    // Default classes are never sent for deletion. An id not found locally is
                    // still sent, since the client cache may lag behind the server.
                    if (toCheck != null && toCheck.IsDefaultClass) continue;

                    toDelete.Add(id);
                }

                // When every id was a default class, no request is sent at all.
                if (toDelete.Count == 0) return;

                this.Mdl.SrvWcfClient.SendWcfMsg(new WcfMsgDeleteClass(new WcfMsgDeleteClass.Arguments(toDelete.ToArray(), Mdl.InstanceID)));
            }
            catch (System.Exception ex)
            {
                Mdl.Logger.Warn(ex);
            }
        }

        /// <summary>
        /// Retourne l'enssemble des class
        /// </summary>
        public IEnumerable<LorroRix.ObjectData.Class> GetAllclass(Int64 eventId)
        {
            return ClassMng.GetAllClassByEvent(eventId);
        }

        /// <summary>
        /// Retourne une class depuis son identifiant
        /// </summary>
        /// <param name="id">L'identifiant de la class</param>
        public LorroRix.ObjectData.Class GetClass(Int64 id)
        {
            return ClassMng.GetClass(id);
        }

        /// <summary>
        /// Retourne une class depuis son nom
        /// </summary>
        /// <param name="className">Le nom de la class</param>
        public LorroRix.ObjectData.Class GetClassByEventAndName(Int64 eventId, string className)
        {
            return ClassMng.GetClassByEventAndName(eventId, className);
        }

        /// <summary>
        /// Retourne la class par défaut
        /// </summary>
        /// <param name="eventId">L'id de l'événement</param>
        public LorroRix.ObjectData.Class GetDefaultClass(Int64 eventId)
        {
            // The default class is found only by the exact name "Default", not by the
            // IsDefaultClass flag.
            return ClassMng.GetClassByEventAndName(eventId, "Default");
        }

        /// <summary>
        /// Retourne la couleur local pour le nom de class
        /// </summary>
        /// <param name="className">Le nom de la class</param>
        public String GetClassLocalColor(String className)
        {
            if (String.IsNullOrEmpty(className)) return null;

            var sd = this.Mdl.SrvClientConfig.ConfigMng.LocalClassColors;
            String res;
            // Returns null when the name is empty, when no local colour map is configured, or when
            // the class has no local colour.
            return (sd != null && sd.TryGetValue(className, out res)) ?  res : null;
        }

        #endregion
    }
}
