/*
 * Holds the add-in's port number and global auto-update flag in a ribbon menu, keeping them in
 * ConfigMenuParameters. Each user edit is sent through EventManager as ProxyConfigChanged or
 * AutoUpdateConfigChanged. Incoming RefreshMenuConfigArgs messages overwrite both values from
 * elsewhere in the add-in, so the menu's state can change without any user action.
 */
using System;
using Atom.Office.AddIn;
using Atom.Office.AddIn.DataManager;
using Atom.Office.AddIn.MvpMessage;
using Atom.Office.AddIn.MvpMsgArgs;
using Newtonsoft.Json;
using NLog;
using LorroRix.Addin.MvpMsgArgs;
using LorroRix.Addin.Properties;
using LorroRix.Addin.Services;
using LorroRix.Addin.Utils;

namespace LorroRix.Addin.MenuGui;

public partial class ConfigMenu : CustomRibbonMenuBase
{
    public ConfigMenu(ILogger logger, MvpMsgManager mvpMsgManager, AddInService addInService, 
        ServiceSession serviceSession, bool isVisible) : 
        base(logger, mvpMsgManager, "ConfigMenu", Resources.ConfigMenuGui, isVisible)
    {
        _menuParameters = new ConfigMenuParameters();
        _addInService = addInService;
        _serviceSession = serviceSession;

        MenuHandlers["tbPort#getText"] = arg => GetText(arg);

        MenuHandlers["tbPort#onChange"] = arg => OnChange(arg);

        MenuHandlers["ckAutoUpdateConfigMenu#onAction"] = args => OnCkAutoUpdateClick(args);
        
        MenuHandlers["ckAutoUpdateConfigMenu#getPressed"] = args => GetPressedCkAutoUpdate(args);

        MenuHandlers["ConfigMenu#getVisible"] = args => GetVisible(args);

        // This subscription is what routes refresh messages to OnMvpMsgreceived.
        EventManager.Subscribe("RefreshMenuConfigArgs", this, MsgPriority.Normal);
    }

    public override void OnMvpMsgreceived(string message, object args)
    {
        // The base handling runs first; errors in the copy below are logged, not rethrown.
        base.OnMvpMsgreceived(message, args);

        try
        {
            if (message == "RefreshMenuConfigArgs")
            {
                if (args is RefreshMenuConfigArgs msgArgs)
                {
                    // No change event is sent here, unlike the user-edit handlers.
                    _menuParameters.PortNumber = msgArgs.PortNumber;
                    _menuParameters.AutoUpdateEnabled = msgArgs.AutoUpdateEnabled;
                }
            }
        }
        catch (Exception ex)
        {
            Logger.Warn($"{GetType().Name}.OnMvpMsgreceived err {ex.Message}");
        }
    }

    public string GetText(object[] args)
    {
        // A stored 0 is displayed as "9000" but not written back.
        return _menuParameters.PortNumber == 0 ? "9000" : _menuParameters.PortNumber.ToString();
    }

    public int OnChange(object[] args)
    {
        switch (args[1])
        {
            // Example: stored 0 and text "9000" pass, because 0 differs from 9000; the port is
            // stored and ProxyConfigChanged is sent.
            case string portNumber
            when int.TryParse(portNumber, out var port) && port > 0 && _menuParameters.PortNumber != port:
            {
                _menuParameters.PortNumber = port;

                EventManager.Send("ProxyConfigChanged", new ProxyConfigChanged(port));

                return -1;
            }
            // Non-numeric, zero, negative or unchanged port text lands here, logs, and throws
            // without storing anything.
            default:
                Logger.Warn("Wrong Arguments");
                throw new ArgumentException();
        }
    }

    public int OnCkAutoUpdateClick(object[] args)
    {
        switch (args[1])
        {
            case bool state:
                {
                    _menuParameters.AutoUpdateEnabled = state;

                    // Other parts of the add-in learn of the flag only through this event.
                    EventManager.Send("AutoUpdateConfigChanged", new AutoUpdateConfigChanged(state));

                    break;
                }
            default:
            {
                Logger.Warn("Wrong Arguments");
                throw new ArgumentException();
            }       
        }

        return -1;
    }
    
    public bool GetPressedCkAutoUpdate(object[] args)
    {
        return _menuParameters.AutoUpdateEnabled;
    }

    public override bool IsLicenseLevelValid(int licenseLevel)
    {
        return licenseLevel >= 0;
    }

    public override void SetParameters(string itemId, string jsonParameters)
    {
        // Empty JSON keeps the current values instead of resetting them, and itemId is not used.
        if (string.IsNullOrEmpty(jsonParameters))
            return;

        var parameters = JsonConvert.DeserializeObject<ConfigMenuParameters>(jsonParameters);

        if (parameters != null)
        {
            _menuParameters = parameters;
        }
    }

    public bool GetVisible(object[] args)
    {
        return IsVisible;
    }

    protected override string GetParametersJSON()
    {
        return JsonConvert.SerializeObject(_menuParameters);
    }

    protected override CallItem CreateCallItem()
    {
        // Carries no ItemId or SessionId, only the serialized port and auto-update flag.
        var callItem = new LorroRixCallItem
        {
            MenuId = MenuId,
            JsonParameters = GetParametersJSON(),
            AutoUpdateEnabled = _menuParameters.AutoUpdateEnabled
        };

        return callItem;
    }
}
