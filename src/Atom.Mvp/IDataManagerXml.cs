using Atom.Core;
using Atom.Core.Data;

namespace Atom.Mvp
{
    /// <summary>
    /// DataManager spécialisé sur la sauvegarde de sa valeur dans un fichier xml.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public interface IDataManagerXml<T> where T : class, System.ICloneable, new()
    {
        /// <summary>
        /// Lets other readers open the file while it is held.
        /// </summary>
        bool AllowSharedRead { get; set; }

        bool CancelPending { get; set; }

        /// <summary>
        /// LastFailureReason gives the cause when this is true.
        /// </summary>
        bool IsLastFailure { get; }

        bool IsReadOnly { get; set; }

        FileXml<T>.FailureReason LastFailureReason { get; }

        /// <summary>
        /// Delay used before a deferred write.
        /// </summary>
        int WriteDelayMs { get; set; }

        T GetXmlDataFromFile();
        /// <summary>
        /// Returns the reason for a failure in the out parameter instead of only in
        /// LastFailureReason.
        /// </summary>
        T GetXmlDataFromFile(out FileXml<T>.FailureReason failureReason);



        /// <summary>
        /// Lit le document xml et met à jour la valeur. Il est créé si n'existe pas.
        /// </summary>
        void Read();

        /// <summary>
        /// Lit le document xml et met à jour la valeur.
        /// </summary>
        /// <param name="autoCreate">Si true, créé un document xml si il n'existe pas déjà, false, Exeption si fichier xml n'existe pas.</param>
        void Read(bool autoCreate);

        /// <summary>
        /// writeSynchrone chooses between an immediate write and a deferred one.
        /// </summary>
        void SetValue(T value, bool writeSynchrone);

        /// <summary>
        /// Updates the value in memory only; Write must be called to persist it.
        /// </summary>
        void SetValueWithoutWrite(T value);

        void Write();

        /// <summary>
        /// Ecrit la valeur dans le document xml, synchrone.
        /// </summary>
        void Write(int delay);

        /// <summary>
        /// Ecrit la valeur dans le document xml, asynchrone
        /// </summary>
        void WriteAsynchrone();


        /// <summary>
        /// Called when a write finishes; OnWriteStarting is called before it starts.
        /// </summary>
        void OnWriteCompleted();

        void OnWriteStarting();
    }
}
