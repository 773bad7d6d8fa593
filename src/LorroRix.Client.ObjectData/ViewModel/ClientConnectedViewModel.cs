/*
 * Holds one connected client as a bindable row with Id, UserName, Login and IsSelected, built
 * either empty or from a LorroRixClientInfo record. The UserName, IsSelected and Login setters
 * raise PropertyChanged on every assignment, even when the value is unchanged.
 */
using Atom.Mvp.Wpf;
using System;

namespace LorroRix.Client.ObjectData.ViewModel;

public class ClientConnectedViewModel : ViewModelBase
{
    #region Properties

    private Guid _id;
    public Guid Id
    {
        get
        {
            return _id;
        }
        set
        {
            _id = value;
        }
    }

    private string? _userName;
    public string? UserName
    {
        get
        {
            return _userName;
        }
        set
        {
            _userName = value;
            OnPropertyChanged( nameof( UserName ) );
        }
    }

    private bool _isSelected;
    public bool IsSelected
    {
        get
        {
            return _isSelected;
        }
        set
        {
            _isSelected = value;
            OnPropertyChanged( nameof( IsSelected ) );
        }
    }

    private string? _login;
    public string? Login
    {
        get
        {
            return _login;
        }
        set
        {
            _login = value;
            OnPropertyChanged( nameof( Login ) );
        }
    }

    #endregion //Properties

    /// <summary>
    /// Leaves Id as Guid.Empty and every string null until the properties are set.
    /// </summary>
    public ClientConnectedViewModel() { }

    /// <summary>Row of a client the server lists as connected.</summary>
    public ClientConnectedViewModel(LorroRix.ObjectData.LorroRixClientInfo client)
    {
        // Writes the backing fields directly, so building a row raises no change notifications.
        _id = client.IdClient;
        _userName = client.UserName;
        _login = client.Login;
    }
}
