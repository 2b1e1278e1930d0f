/*
 * Describes shop stock and owned items and fills the shop's UI cells. ShopItemList holds the
 * configured items with their prices and types. ShopItem shows one item's sprite and price in a
 * button. OwnedItemProperty copies an item's id and type when it is bought. OwnedItems groups
 * those records by item type, in lists that refuse repeated ids.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using Lean.Localization;

public class ShopItem : MonoBehaviour
{
    [SerializeField]
    Button _button;
    [SerializeField]
    Image _image;
    [SerializeField]
    Text _price;

    public Button Button
    {
        get
        {
            return _button;
        }
    }

    public void Generate(string id, Sprite sprite, float price) {
        // The id argument is not used here; only the price and sprite are shown.
        _price.text = "$" + price.ToString();
        _image.sprite = sprite;
    }
    public void Owned() {
        _price.text = LeanLocalization.GetTranslationText(LanguageLean.System.Shop.shop_own.ToString());
        // Moving the cell to first sibling puts owned items at the front of their layout parent.
        transform.SetAsFirstSibling();
    }
}

[System.Serializable]
public class ShopItemProperty
{
    [SerializeField]
    string _id;
    [SerializeField]
    float _price;
    [SerializeField]
    ItemType _type;
    [SerializeField]
    ShopItem _item;

    public string ID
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

    public ShopItem Item
    {
        get
        {
            return _item;
        }

        set
        {
            _item = value;
        }
    }

    public Sprite sprite
    {
        get
        {
            // The sprite is looked up in the atlas by id on every read and is not cached.
            return DB.GetData().ShopitemsAtlas.GetSprite(_id);
        }
    }

    public float Price {
        get
        {
            return _price;
        }

        set
        {
            _price = value;
        }
    }

    public ItemType Type
    {
        get
        {
            return _type;
        }

        set
        {
            _type = value;
        }
    }
}
[System.Serializable]
public class ShopItemList {
    [SerializeField]
    List<ShopItemProperty> _list = new List<ShopItemProperty>();
    public List<ShopItemProperty> List
    {
        get
        {
            return _list;
        }

        set
        {
            _list = value;
        }
    }

    public ShopItemProperty GetItem(string id) {
        // Returns the first match. When nothing matches, it returns a new property with default
        // fields instead of null.
        var items = _list.Where(item => item.ID.Equals(id));
        if (items.ToList().Count != 0)
        {
            return items.ToList()[0];
        }
        else {
            return new ShopItemProperty();
        }
    }
}

[System.Serializable]
public class OwnedItemProperty
{
    [SerializeField]
    string _id;
    [SerializeField]
    ItemType _type;
    [SerializeField]
    bool _equip;

    public OwnedItemProperty(ShopItemProperty item) {
        Id = item.ID;
        Type = item.Type;
        // New purchases always start unequipped.
        Equip = false;
    }
    public string Id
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

    public ItemType Type
    {
        get
        {
            return _type;
        }

        set
        {
            _type = value;
        }
    }

    public bool Equip
    {
        get
        {
            return _equip;
        }

        set
        {
            _equip = value;
        }
    }

}
[System.Serializable]
public class OwnedItemPropertys
{
    [SerializeField]
    List<OwnedItemProperty> _datas = new List<OwnedItemProperty>();

    public List<OwnedItemProperty> Datas
    {
        get
        {
            return _datas;
        }
    }
    public bool Add(OwnedItemProperty property) {
        // A duplicate id is refused and reported as false, so each id appears at most once per
        // list.
        if (ContainID(property.Id) == false)
        {
            _datas.Add(property);
            return true;
        }
        else
        {
            return false;
        }
    }

    public OwnedItemProperty GetProperty(string id) {
        var propertys = _datas.Where(item => item.Id.Equals(id));
        // Indexing the first match means an id with no match throws ArgumentOutOfRangeException,
        // so callers should check ContainID first.
        return propertys.ToList()[0];
    }

    public bool ContainID(string id) {
        var propertys = _datas.Where(item => item.Id.Equals(id));
        return propertys.ToList().Count != 0;
    }
}

[System.Serializable]
public class OwnedItems : JDictionary < ItemType, OwnedItemPropertys>
{
	
}
