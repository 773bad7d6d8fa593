using System.ComponentModel.DataAnnotations;

namespace LorroRix.StaticData
{
    public enum StrategyEngineInstanceType
    {
        [Display(Name = "Not Defined")]
        Not_Defined = 0,
        [Display(Name = "Custom")]
        Custom = 1,
        [Display(Name = "Endurance")]
        Endurance = 2,
        [Display(Name = "ZENVETOR")]
        Zenvetor = 3,
        // Names the config and engine service use: no engine, the external (custom) engine, and the
        // two internal engines.
        Disable = Not_Defined, None = Not_Defined, Internal = Not_Defined,
        External = Custom,
        InternalLight = Endurance, MultiInstance = Endurance,
        ExternalLight = Zenvetor, MultiLLM = Zenvetor
    }
}
