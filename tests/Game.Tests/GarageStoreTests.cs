using System.Linq;
using UnityEngine;
using Xunit;

// The garage and the store: the front end as the host builds it, driven by taps.
public class GarageStoreTests
{
	private const string k_sCarForSale = "enforcer";
	private const string k_sSkinProduct = "heatskinstripes";

	private static ZalnoviaStore Store
	{
		get
		{
			return ZalnoviaSingleton<ZalnoviaStore>.Get;
		}
	}

	[Fact]
	public void ChosenCarAndSkinAreSavedAndTheSkinIsStillUnlockedAtTheNextStart()
	{
		using (World world = Front.Open("GuiBtnGarage"))
		{
			Store.CompletePurchaseForTest(k_sCarForSale);
			Store.CompletePurchaseForTest(k_sSkinProduct);
			Front.Swipe(900.0f, 300.0f);
			World.TapOn("GuiGarageEnforcer");
			World.TapOn("GuiBtnSkinStripesOff");
			Assert.Equal(Scenes.k_nCarForSale, EncryptedPlayerPrefs.GetInt("CurrentVehicle", -1));
			Assert.Equal(0, EncryptedPlayerPrefs.GetInt("CurrentSkin", -1));

			world.Restart();
			world.ToTitle();
			Assert.Equal(Scenes.k_nCarForSale, GameManager.Get.CurrentVehicle);
			Assert.Equal(0, GameManager.Get.CurrentSkin);
			Assert.False(GameManager.Get.IsVehicleSkinLocked(0));
		}
	}

	// A star car opens the locked panel with the stars still needed; nothing is bought.
	[Fact]
	public void LockedCarExplainsHowItUnlocks()
	{
		using (World world = Front.Open("GuiBtnGarage"))
		{
			World.TapOn("GuiGarageInterceptor");
			Assert.True(World.Shows("Earn " + Scenes.k_nLockedCarPoints + " more stars to unlock this car"), Engine.DrawnText());
			Assert.True(GameManager.Get.IsVehicleLocked(1));
			Assert.DoesNotContain(Engine.Log, s => s.Contains("purchase started"));
		}
	}

	[Fact]
	public void CarForSaleStartsAPurchaseThatIsRefusedAndStaysLocked()
	{
		using (World world = Front.Open("GuiBtnGarage"))
		{
			Front.Swipe(900.0f, 300.0f);
			World.TapOn("GuiBtnBuyNow");
			Assert.Contains("Log: Store: purchase started: " + k_sCarForSale, Engine.Log);
			Assert.Contains("Log: Store: purchase failed, unpaid: " + k_sCarForSale, Engine.Log);
			Assert.True(GameManager.Get.IsVehicleLocked(Scenes.k_nCarForSale));
			Assert.Equal(0, GameManager.Get.CurrentVehicle);
		}
	}

	// A skin that is not unlocked has no button: a tap at its place chooses nothing.
	[Fact]
	public void LockedSkinCannotBeChosen()
	{
		using (World world = Front.Open("GuiBtnGarage"))
		{
			Front.Swipe(300.0f, 900.0f);
			Rect rect = World.Find("GuiBtnSkinDefault");
			World.Tap(rect.center.x + rect.width * 1.5f, rect.center.y);
			Assert.Equal(-1, GameManager.Get.CurrentSkin);
			Assert.False(World.Shows("GuiBtnSkinStripesOff"));
		}
	}

	[Fact]
	public void StoreListsItsProductsAndARefusedPurchaseGrantsNothing()
	{
		using (World world = Front.Open("GuiBtnStore"))
		{
			Assert.True(World.Shows("3 SuperCop") && World.Shows("3 InstaRam"), Engine.DrawnText());
			World.TapOn("3 InstaRam");
			Assert.Contains("Log: Store: purchase failed, unpaid: heatinstaram_pack1", Engine.Log);
			Assert.Equal(1, GameManager.Get.GetConsumableQuantity(GameManager.EConsumableType.k_eInstaRam));
			Assert.Equal(0, GameManager.Get.NumPurchases);
		}
	}

	// The purchase the Buy button starts, completed as paid, adds the pack's quantity and saves it.
	[Theory]
	[InlineData("3 InstaRam", GameManager.EConsumableType.k_eInstaRam, "InstaRam_Quantity")]
	[InlineData("3 SuperCop", GameManager.EConsumableType.k_eSuperCop, "SuperCop_Quantity")]
	public void CompletedPackPurchaseAddsItsQuantity(string sItem, GameManager.EConsumableType eType, string sSaveKey)
	{
		using (World world = Front.Open("GuiBtnStore"))
		{
			Vector2 v = Front.OnScreen(sItem);
			Engine.Tap(v.x, v.y);
			Engine.Frames(2);
			Assert.True(GameManager.Get.IsWaitingForPurchase);
			Store.CompletePurchaseForTest(sItem == "3 InstaRam" ? "heatinstaram_pack1" : "heatsupercop_pack1");
			Assert.Equal(1 + 3, GameManager.Get.GetConsumableQuantity(eType));
			Assert.Equal(1 + 3, EncryptedPlayerPrefs.GetInt(sSaveKey, -1));
			Assert.Equal(1, GameManager.Get.NumPurchases);
		}
	}

	// A pending reward shows the reward panel, which leads to the store's Reward item; collecting it needs the device's
	// network.
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void PendingRewardIsPaidOutThroughTheRewardItem(bool bOnline)
	{
		using (World world = new World(bInternet: bOnline))
		{
			world.ToTitle();
			GameManager.Get.AddToNotificationAndDailyRewards(GameManager.EConsumableType.k_eSuperCop, 1);
			World.TapOn("GuiBtnBigStartSelected");
			World.TapOn("GuiRewardInterstitial");
			Assert.Contains(Engine.Drawn, c => c.m_sText != null && c.m_sText.Contains("1 SuperCop"));
			World.TapOn(GameManager.k_sRewardKey);
			Assert.Equal(bOnline ? 2 : 1, GameManager.Get.GetConsumableQuantity(GameManager.EConsumableType.k_eSuperCop));
			Assert.Equal(!bOnline, GameManager.Get.HasNotificationAndDailyReward());
			Assert.Equal(!bOnline, World.Shows("The store is not available right now."));
		}
	}
}

// Front-end steps the front end's tests share.
internal static class Front
{
	// A fresh game on its main menu, with the bottom-bar screen drawn as sButton open.
	public static World Open(string sButton)
	{
		World world = new World();
		world.ToTitle();
		World.TapOn("GuiBtnBigStartSelected");
		World.TapOn(sButton);
		return world;
	}

	// The middle of the on-screen part of the first thing drawn as s (carousel items run off the screen's edges).
	public static Vector2 OnScreen(string s)
	{
		Engine.DrawCall call = Engine.Drawn.FirstOrDefault(c => (c.m_sText == s || c.m_sTexture == s) && c.m_rect.xMax > 0.0f && c.m_rect.x < Screen.width);
		Assert.True(call != null, "'" + s + "' not on screen:\n" + Engine.DrawnText());
		return new Vector2((Mathf.Max(call.m_rect.x, 0.0f) + Mathf.Min(call.m_rect.xMax, Screen.width)) * 0.5f, call.m_rect.center.y);
	}

	// A fast drag across the carousel at mid-height, then time for it to settle.
	public static void Swipe(float fFromX, float fToX)
	{
		float fY = Screen.height * 0.5f;
		Engine.TouchDown(0, fFromX, fY);
		Engine.Frames(2);
		Engine.TouchMove(0, fToX, fY);
		Engine.Frames(2);
		Engine.TouchUp(0);
		Engine.Frames(60);
	}
}
