/*
 * One shared object per process, with two flags that decide which model label is used.
 */
namespace LorroRix.StaticData
{
    public class ServerLabel
    {
        private ServerLabel()
        {
        }

        public bool IsMainApp { get; set; }
        public bool IsLocal { get; set; }

        /// <summary>
        /// Example: IsMainApp false and IsLocal true gives "ModelServerLocal". When IsMainApp is
        /// true the result is "Model", whatever IsLocal is.
        /// </summary>
        public string Model => !IsMainApp ? 
            (IsLocal ? LabelComponant.ModelServerLocal : LabelComponant.ModelServer) :
            "Model";

        private static ServerLabel? _instance = null;
        /// <summary>
        /// Creates the instance on the first call and returns that same object on every later call.
        /// </summary>
        public static ServerLabel GetInstance()
        {
            if (_instance == null)
                _instance = new ServerLabel();

            return _instance;
        }
    }

}
