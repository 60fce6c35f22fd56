using System.Collections.Generic;
using System.Linq;
using AlphaECS;
using AlphaECS.Unity;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class DecorationTests
{
    GameDataSystem gameData;
    CoinComponent coins;
    Transform shop;

    /// <summary>A shop entry prefab: icon, price text, three stars, a drag handle with an animator, greyed by its shader.</summary>
    static GameObject EntryPrefab(Transform prefabs)
    {
        var entry = new GameObject("Entry", typeof(Animator), typeof(DragComponent), typeof(DesaturatedShaderComponent));
        entry.transform.SetParent(prefabs);
        var item = entry.AddComponent<DecorationItemComponent>();
        item.ItemIcon = new GameObject("Icon").AddComponent<Image>();
        item.ItemIcon.transform.SetParent(entry.transform);
        item.CoinPrice = new GameObject("Price").AddComponent<Text>();
        item.CoinPrice.transform.SetParent(entry.transform);
        item.Stars = new GameObject[3];
        for (var i = 0; i < 3; i++)
        {
            item.Stars[i] = new GameObject("Star" + i);
            item.Stars[i].transform.SetParent(entry.transform);
            item.Stars[i].transform.localPosition = new Vector3(i, 0, 0);
        }
        return entry;
    }

    static InstallDecorationItemComponent Install(Transform shop, GameObject entry, GameObject item, int level, int price)
    {
        var install = new GameObject("Install" + price).AddComponent<InstallDecorationItemComponent>();
        install.transform.SetParent(shop);
        install.InstallPrefab = entry;
        install.ItemPrefab = item;
        install.ItemLevel = level;
        install.Price = price;
        install.IconSprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
        return install;
    }

    /// <summary>The restaurant with the player's coins, game data at the given level and the decoration systems; build adds the rest.</summary>
    void LoadRestaurant(int coinAmount, int level, System.Action<Transform> build)
    {
        GameHost.Start();
        PlayerPrefs.SetInt(PlayerKeys.IsFirstMeal, 1);
        PlayerPrefs.SetInt(PlayerKeys.Level, level);
        CameraTests.Load("Assets/Scenes/Restaurant.unity", () =>
        {
            gameData = new GameObject("GameDataSystem").AddComponent<GameDataSystem>();
            GameHost.SetField(gameData, "inventoryPath", "Inventories");
            new GameObject("InstallDecorationItemSystem").AddComponent<InstallDecorationItemSystem>();
            var prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
            shop = new GameObject("Shop").transform;
            build(prefabs.transform);
            coins = new GameObject("Player", typeof(PlayerDataComponent)).AddComponent<CoinComponent>();
            coins.Amount.Value = coinAmount;
        });
    }

    [Fact]
    public void TheShopShowsEachEntrysPriceIconAndTheStarsOfALevelNotReached()
    {
        InstallDecorationItemComponent vase = null, cloth = null, lamp = null;
        LoadRestaurant(50, 1, prefabs =>
        {
            var entry = EntryPrefab(prefabs);
            vase = Install(shop, entry, new GameObject("Vase"), 1, 30);
            cloth = Install(shop, entry, new GameObject("Cloth"), 2, 80);
            lamp = Install(shop, entry, new GameObject("Lamp"), 3, 120);
        });
        var items = new[] { vase, cloth, lamp }.Select(i => i.GetComponentInChildren<DecorationItemComponent>()).ToArray();

        Assert.Equal("30", items[0].CoinPrice.text);
        Assert.Same(vase.IconSprite, items[0].ItemIcon.sprite);
        Assert.Same(vase.ItemPrefab, items[0].ItemPrefab);
        Assert.Equal(new[] { 1, 2, 3 }, items.Select(i => i.ItemLevel));
        Assert.All(items[0].Stars, s => Assert.False(s.activeSelf));
        Assert.Equal(new[] { true, true, false }, items[1].Stars.Select(s => s.activeSelf));
        Assert.Equal(new[] { 0.5f, 1.5f }, items[1].Stars.Take(2).Select(s => s.transform.localPosition.x));
        Assert.All(items[2].Stars, s => Assert.True(s.activeSelf));

        gameData.PlayerLevel.Value = 2;
        Assert.All(items[1].Stars, s => Assert.False(s.activeSelf));
        Assert.All(items[2].Stars, s => Assert.True(s.activeSelf));
    }
}
