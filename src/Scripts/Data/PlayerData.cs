/*
 * Serializable per-player seat state: name, owned items, ready flag, seat and host flag. Each
 * setter returns the same instance, so calls chain, e.g. new
 * PlayerData().SetName(n).SetReady(true).
 */
using UnityEngine;

[System.Serializable]
public class PlayerData
{
    [SerializeField]
    string _name = string.Empty;
    [SerializeField]
    OwnedItems _OwnedItems = new OwnedItems();
    [SerializeField]
    bool _ready;
    [SerializeField]
    PlayerSit _sit;
    [SerializeField]
    bool _host;
    public PlayerData SetSit(PlayerSit sit) {
        _sit = sit;
        return this;
    }
    public PlayerData SetName(string id)
    {
        _name = id;
        return this;
    }
    public PlayerData SetOwnedItems(OwnedItems ownedItems)
    {
        _OwnedItems = ownedItems;
        return this;
    }
    public PlayerData SetReady(bool ready)
    {
        _ready = ready;
        return this;
    }
    public PlayerData SetHost(bool host)
    {
        _host = host;
         // Becoming host forces seat PlayerA and overrides any earlier SetSit, so call SetSit
         // afterwards to change it. Clearing host leaves the seat as it is.
         if (host) {
            _sit = PlayerSit.PlayerA;
        }
        return this;
    }
    /// <summary>
    /// Clears only the name and owned items; ready, seat and host keep their values.
    /// </summary>
    public PlayerData Reset() {
        _name = string.Empty;
        _OwnedItems = new OwnedItems();
        return this;
    }

    public string Name
    {
        get
        {
            return _name;
        }
    }

    public OwnedItems OwnedItems
    {
        get
        {
            return _OwnedItems;
        }
    }

    public bool Ready
    {
        get
        {
            return _ready;
        }
    }

    public PlayerSit Sit
    {
        get
        {
            return _sit;
        }
    }

    public bool Host
    {
        get
        {
            return _host;
        }
    }
}
