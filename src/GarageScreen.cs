/*
 * Draws the garage menu screen as a sideways-scrolling carousel of vehicle cards, one per
 * available CarDescript. Each card shows a background, a skin, a title button, the unlock cost,
 * stat meters, skin buttons and an optional buy button. Awake filters the vehicle list, hands it
 * and the skin list to GameManager, and applies A/B test unlock costs now and on each later
 * update. Start lays out every GUIImage relative to one carousel panel rect and fits the carousel
 * to it. Each frame, GuiUpdate advances carousel input, then DrawMainArea draws the visible items
 * and turns a click into selecting an unlocked vehicle or into PurchaseReaction for a locked one.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class GarageScreen : BaseMainMenuScreen
{
	/// <summary>
	/// Sheet name passed to every localisation lookup on this screen.
	/// </summary>
	private const string			k_sLanguageSheet = "MenuScreens";

	public GUIStyle					m_carouselStyle = null;
	public Texture					m_carouselItemBackground = null;
	public Texture					m_carouselItemSelectIcon = null;
	public Texture					m_carouselItemNonSelectIcon = null;
	/// <summary>
	/// Awake replaces this with only the entries whose m_bAvailable is set and hands that array to
	/// GameManager, so an index into it is also the vehicle index used with GameManager calls.
	/// </summary>
	[ListAttribute]
	public CarDescript[]			m_carDescriptionList = null;
	public GameManager.VehicleSkinDef[] m_vehicleSkinList = null;
	/// <summary>
	/// Indexed by a stat value minus one, so a stat of 3 reads m_statList[2].m_texture; a stat of 6
	/// reads m_statList[4].m_superCopTexture instead.
	/// </summary>
	public StatMeter []				m_statList = null;
	public GUIManager.GUIImage		m_speedStatBox = null;
	public GUIManager.GUIImage		m_speedStatTextBox = null;
	public GUIManager.GUIImage		m_healthStatBox = null;
	public GUIManager.GUIImage		m_healthStatTextBox = null;
	public GUIManager.GUIImage		m_attackStatBox = null;
	public GUIManager.GUIImage		m_attackStatTextBox = null;
	public GUIManager.GUIImage		m_padlock = null;
	public Texture					m_vehicleLockedTitleBackgrnd;
	public Texture					m_vehicleUnlockedTitleBackgrnd;
	public Texture					m_vehicleSelectedTitleBackgrnd;
	public Texture					m_capsuleSelectGlowTexture;
	/// <summary>
	/// Fractions of the buy button's text rect width, added to the x of the "Buy" label and of the
	/// price label.
	/// </summary>
	public float					m_fBuyNowTextXOffset;
	public float					m_fBuyNowCostTextXOffset;
	public GUIManager.GUIImage		m_unlockText = null;
	public GUIManager.GUIImage		m_unlockStar = null;
	public GUIManager.GUIImage		m_unlockDonut = null;
	public GUIManager.GUIImage		m_unlockStarCount = null;
	public GUIManager.GUIImage		m_rentalText = null;
	/// <summary>
	/// Button 0 selects the default skin (skin index -1) and button i selects skin i-1;
	/// m_skinButtonsDisabled is indexed in parallel with this array.
	/// </summary>
	public GUIManager.GUIImage []	m_skinButtons = null;
	public Texture []				m_skinButtonsDisabled = null;
	public Texture					m_skinEmpty = null;
	public GUIManager.GUIImage		m_garageBottomBar = null;
	public GUIManager.GUIImage		m_skinLayout = null;
	public Texture					m_BuyNowUnselectedButtonBackgrnd;
	public Texture					m_BuyNowSelectedBackgrnd;
	/// <summary>
	/// Optional; when null, Start skips its layout and an unlocked "unlock all" item draws no
	/// bought button.
	/// </summary>
	public GUIManager.GUIImage m_BoughtButton = null;
	public float m_fBoughtButtonTextOffsetX = 0;
	public float m_fBoughtButtonTextOffsetY = 0;

	// Carousel object to handle the scrolling of the vehicles 
	public GuiCarousel		m_carousel = new GuiCarousel();
	/// <summary>
	/// Fraction of the available vertical pixels given to the carousel panel as its maximum height
	/// in Start.
	/// </summary>
	public float			m_fCarouselMaxHeight = 0.83f;
	public Color			m_statTextColor = Color.black;
	public string			m_statTextStyleName = "Fine";
	/// <summary>
	/// The glow is this much wider than the title capsule and is shifted left and up by half of it,
	/// so it surrounds the capsule: with x 0.54, width 0.4 and padding 0.03, the glow gets x 0.525
	/// and width 0.43.
	/// </summary>
	public float			m_capsuleGlowPaddingSize = 0.03f;
	public float			m_fTitleXOffset = 0.54f;
	public float			m_fTitleYOffset = 0.05f;
	public float			m_fTitleWidth = 0.4f;
	public float			m_fTitleAspect = 4f;
	public float			m_fTitleTextYOffset = 0.01f;
	public float			m_fBuyNowXOffset = 0.54f;
	public float			m_fBuyNowYOffset = 0.05f;
	public float			m_fBuyNowWidth = 0.4f;
	public float			m_fBuyNowAspect = 4f;
	public float			m_fBuyNowTextYOffset = 0.01f;
	public float			m_fBuyNowCostTextYOffset = 0.01f;
	public Color			m_colorTitleSelectGlow = new Color( 0.722f, 0.8f, 0.695f, 1f );
	public Color			m_colorTitleTextUnlocked = new Color( 0f, 0f, 0f, 1f );
	public Color			m_colorTitleTextLocked = new Color( 0f, 0f, 0f, 1f );
	public Color			m_colorUnlockText = Color.white;
	public Color			m_ColorUnlockAllText = Color.black;
	public string m_BuyButtonTextStyle = "GarageButton";
	public string m_BuyLongButtonTextStyle = "Body";
	public Color m_BuyColor = Color.white;
	public Color m_ProductColor = Color.white;
	/// <summary>
	/// Holds a localisation key until Awake swaps in the localised text; a length over 5 makes the
	/// label use the long text style.
	/// </summary>
	public string m_sBoughtText = string.Empty;
	public Color m_BoughtColour = Color.grey;

	/// <summary>
	/// These statics start as localisation keys and are replaced with localised text by the first
	/// Awake; g_bLocalisedGlobals stops later instances from localising the already-localised text
	/// a second time.
	/// </summary>
	static string		g_sUnlock = "UNLOCK_TEXT";
	static string		g_sRental = "RENTAL_TEXT";
	static string		g_sSpeedLabel = "SPEED_LABEL";
	static string		g_sHealthLabel = "HEALTH_LABEL";
	static string		g_sAttackLabel = "ATTACK_LABEL";
	static string		g_sUnlockAll = "UNLOCK_ALL_TEXT";
	static bool			g_bLocalisedGlobals = false;
	/// <summary>
	/// Placeholder put into the unlock text; it is passed to the text draw as the search word
	/// paired with the star or donut image at the same array index.
	/// </summary>
	const string		k_sUnlockImageReplaceWord = "..";
	const string		k_sUnlockAllVehicles = "Unlock All Vehicles";
	const float			k_fDefaultUnlockTextXPosFactor = 0.0f;
	/// <summary>
	/// When a vehicle can also be bought, this fraction of the panel width sets where the centre of
	/// the unlock text goes.
	/// </summary>
	const float			k_fCanBuyUnlockTextXPosFactor = 0.29f;
	const float			k_fDefaultUnlockTextYPosFactor = 0.05f;
	const float			k_fCanBuyUnlockTextYPosFactor = 0.05f;

	/// <summary>
	/// Pixel offset that centres the carousel panel vertically within the height available above
	/// the dots.
	/// </summary>
	float				m_fCarouselYPixels;
	/// <summary>
	/// Filled by the carousel's input update each frame; clicks are ignored while m_carouselDragged
	/// is set, so a swipe does not select or buy a vehicle.
	/// </summary>
	bool				m_carouselDragged;
	bool				m_carouselReleased;
	GUIStyle			m_vehicleTitleStyle;
	GUIStyle			m_unlockButtonStyle;
	GUIStyle			m_statTextStyle;
	GUIStyle			m_BuyTextStyle;
	GUIStyle			m_BuyLongTextStyle;
	GUIManager.GUIImage	m_carouselPanel;
	GUIManager.GUIImage	m_titleCapsule;
	GUIManager.GUIImage	m_titleGlow;
	/// <summary>
	/// One text object shared by every item: DrawCarouselItem rewrites its rect and text before
	/// each draw because the items are drawn one after another.
	/// </summary>
	GUIManager.GUIText	m_unlockTextFull = new GUIManager.GUIText();
	GUIManager.GUIImage m_BuyNowCapsule;

	/// <summary>
	/// Single-element arrays, so the search word at index 0 pairs with the star or donut image at
	/// index 0; Start fills the image arrays.
	/// </summary>
	string				[]m_unlockSearchWords = new string[]{ k_sUnlockImageReplaceWord };
	GUIManager.GUIImage []m_unlockReplaceStar = new GUIManager.GUIImage[1];
	GUIManager.GUIImage []m_unlockReplaceDonut = new GUIManager.GUIImage[1];

	/// <summary>
	/// Decides how a locked vehicle is shown (star or donut cost, rental text, nothing, or the
	/// "unlock all" card) and what PurchaseReaction does when it is tapped.
	/// </summary>
	public enum EUnlockType
	{
		k_eStar,
		k_eDonut,
		k_eRental,
		k_ePurchaseOnly,
		k_eUnlockAll
	};

	[System.Serializable]
	public class CarDescript
	{
		public string		m_sModelResourceName = null;
		public string		m_sPrefabResourceName = null;
		public string		m_sName = string.Empty;
		public string		m_sStoreId = null;
		public string		m_siOSStoreId = null;
		public string		m_sAmazonStoreId = null;
		public string		m_sGoogleStoreId = null;
		public bool			m_isLocked = false;
		public EUnlockType  m_unlockType = EUnlockType.k_eStar;
		public int			m_nPointsToUnlock = 10;
		/// <summary>
		/// Stats must be at least 1 because each one indexes m_statList at value minus one, and a
		/// value of 6 uses entry 4's m_superCopTexture.
		/// </summary>
		public int			m_nSpeed = 1;
		public int			m_nHealth = 1;
		public int			m_nAttack = 1;
		public Vector2		m_garageIconSize = new Vector2(0, 0);
		public Texture		m_garageIcon = null;
		public Texture []	m_garageIconSkins = null;
		public Texture		m_rewardIcon = null;
		public Texture		m_garageBackground = null;
		public Texture []	m_skins = null;
		public Texture		m_lockedSkin = null;
		/// <summary>
		/// False removes the vehicle in Awake before any index is assigned.
		/// </summary>
		public bool			m_bAvailable = true;
		/// <summary>
		/// Adds the buy button, moves the unlock text to the left part of the card, and sends a tap
		/// on the locked vehicle to the store purchase.
		/// </summary>
		public bool			m_bCanBuy = false;
	}
	
	[System.Serializable]
	public class StatMeter
	{
		public Texture		m_texture = null;
		public Texture		m_superCopTexture = null;
	}

	void Awake()
	{
		// Done once per process, because the statics survive when this screen is destroyed and
		// created again.
		if (!g_bLocalisedGlobals)
		{
			g_sUnlock = ZalnoviaCore.Localise(g_sUnlock, k_sLanguageSheet);
			g_sRental = ZalnoviaCore.Localise(g_sRental, k_sLanguageSheet);
			g_sSpeedLabel = ZalnoviaCore.Localise(g_sSpeedLabel, k_sLanguageSheet);
			g_sHealthLabel = ZalnoviaCore.Localise(g_sHealthLabel, k_sLanguageSheet);
			g_sAttackLabel = ZalnoviaCore.Localise(g_sAttackLabel, k_sLanguageSheet);
			g_sUnlockAll = ZalnoviaCore.Localise(g_sUnlockAll, k_sLanguageSheet);
			g_bLocalisedGlobals = true;
		}

		// m_sBoughtText is an instance field, so each instance localises its own copy.
		m_sBoughtText = ZalnoviaCore.Localise(m_sBoughtText, k_sLanguageSheet);

		// The list is walked backwards so RemoveAt never shifts an entry that has not been visited
		// yet; with 5 entries where entry 2 is unavailable, entries 4 and 3 are handled before 2
		// is removed.
		List<CarDescript> workingVehicleList = new List<CarDescript>(m_carDescriptionList);
		for (int i = workingVehicleList.Count - 1; i >= 0; i--)
		{
			if (!workingVehicleList[i].m_bAvailable)
			{
				workingVehicleList.RemoveAt(i);
				continue;
			}
			
			workingVehicleList[i].m_sStoreId = workingVehicleList[i].m_sGoogleStoreId;
		}
		m_carDescriptionList = workingVehicleList.ToArray();

		// Must follow the filtering so that GameManager and this screen share the same vehicle
		// indices.
		GameManager.Get.SetupVehicleList(m_carDescriptionList);
		GameManager.Get.SetupVehicleSkinList(m_vehicleSkinList);

		// Connect to ABTest data
		ZalnoviaSingleton<ZalnoviaAnalytics>.Get.ABTestDataReceived += ApplyLatestABTestData;
		// Applies any data that has already arrived; the subscription above covers updates that
		// come later.
		ApplyLatestABTestData();
	}

	void Start()
	{
		// Main area height minus the space for the carousel dots: a height fraction scaled by the
		// screen height, plus one dot width scaled by the screen width.
		float carouselAvailV = FrontEnd.Get.m_mainAreaRect.height - FrontEnd.Get.m_fDotsHeightFromBottomBar * Screen.height - FrontEnd.Get.m_fCarouselDotWidth * Screen.width;

		m_carouselPanel = new GUIManager.GUIImage();
		m_carouselPanel.m_fPosX = 0;
		m_carouselPanel.m_fPosY = 0;
		m_carouselPanel.m_fWidth = m_carousel.m_itemWidth;
		m_carouselPanel.m_fAspectRatio = m_carousel.m_itemAspect;
		// The panel has no parent and a maximum height of m_fCarouselMaxHeight of the available
		// pixels; every other image below is laid out inside it, so it must be computed first.
		m_carouselPanel.ComputeRect(null, (carouselAvailV * m_fCarouselMaxHeight));

		m_titleCapsule = new GUIManager.GUIImage();
		m_titleCapsule.m_fPosX = m_fTitleXOffset;
		m_titleCapsule.m_fPosY = m_fTitleYOffset;
		m_titleCapsule.m_fWidth = m_fTitleWidth;
		m_titleCapsule.m_fAspectRatio = m_fTitleAspect;
		m_titleCapsule.ComputeRect(m_carouselPanel, -1);

		m_titleGlow = new GUIManager.GUIImage();
		m_titleGlow.m_texture = m_capsuleSelectGlowTexture;
		// Centres the wider glow over the title capsule; see m_capsuleGlowPaddingSize.
		m_titleGlow.m_fPosX = m_fTitleXOffset - m_capsuleGlowPaddingSize * 0.5f;
		m_titleGlow.m_fPosY = m_fTitleYOffset - m_capsuleGlowPaddingSize * 0.5f;
		m_titleGlow.m_fWidth = m_fTitleWidth + m_capsuleGlowPaddingSize;
		m_titleGlow.m_fAspectRatio = m_fTitleAspect;
		m_titleGlow.ComputeRect(m_carouselPanel, -1);

		m_BuyNowCapsule = new GUIManager.GUIImage();
		m_BuyNowCapsule.m_fPosX = m_fBuyNowXOffset;
		m_BuyNowCapsule.m_fPosY = m_fBuyNowYOffset;
		m_BuyNowCapsule.m_fWidth = m_fBuyNowWidth;
		m_BuyNowCapsule.m_fAspectRatio = m_fBuyNowAspect;
		m_BuyNowCapsule.ComputeRect(m_carouselPanel, -1);

		m_unlockText.ComputeRect(m_carouselPanel, -1);
		m_unlockStar.ComputeRect(m_carouselPanel, -1);
		m_unlockDonut.ComputeRect(m_carouselPanel, -1);
		m_unlockStarCount.ComputeRect(m_carouselPanel, -1);
		m_rentalText.ComputeRect(m_carouselPanel, -1);

		// Starting rect for the shared unlock text: the panel's width at the unlock text's height;
		// DrawCarouselItem moves it for each item.
		m_unlockTextFull.m_pixelRect.x = m_carouselPanel.m_pixelRect.x;
		m_unlockTextFull.m_pixelRect.y = m_unlockText.m_pixelRect.y;
		m_unlockTextFull.m_pixelRect.width = m_carouselPanel.m_pixelRect.width;
		m_unlockTextFull.m_pixelRect.height = m_unlockText.m_pixelRect.height;
		
		// The arrays hold these same GUIImage objects, so the draw uses their rects as computed
		// just above.
		m_unlockReplaceStar[0] = m_unlockStar;
		m_unlockReplaceDonut[0] = m_unlockDonut;

		m_speedStatBox.ComputeRect( m_carouselPanel, -1 );
		m_healthStatBox.ComputeRect( m_carouselPanel, -1 );
		m_attackStatBox.ComputeRect( m_carouselPanel, -1 );
		m_speedStatTextBox.ComputeRect( m_carouselPanel, -1 );
		m_healthStatTextBox.ComputeRect( m_carouselPanel, -1 );
		m_attackStatTextBox.ComputeRect( m_carouselPanel, -1 );

		foreach ( GUIManager.GUIImage skinButton in m_skinButtons )
		{
			skinButton.ComputeRect( m_carouselPanel, -1 );
		}

		m_garageBottomBar.ComputeRect( m_carouselPanel, -1 );
		m_skinLayout.ComputeRect( m_carouselPanel, -1 );

		m_padlock.ComputeRect( m_carouselPanel, -1 );

		// The bought button is optional, unlike the images above, which are laid out without a
		// null check.
		if( m_BoughtButton != null )
		{
			m_BoughtButton.ComputeRect( m_carouselPanel, -1 );
		}

		// adjust carousel parameters to fit the panel
		m_carousel.m_itemWidth = m_carouselPanel.m_pixelRect.width / Screen.width;
		// Scales the spacing by the ratio of the new width to the design width: a design width of
		// 0.5 that lays out to 480 pixels on a 1280-pixel screen gives m_itemWidth 0.375, and the
		// spacing is multiplied by 0.75.
		m_carousel.m_itemSpacing *= m_carousel.m_itemWidth / m_carouselPanel.m_fWidth;
		// Half the unused vertical space goes above the panel, which centres it.
		m_fCarouselYPixels = (carouselAvailV - m_carouselPanel.m_pixelRect.height) * 0.5f;

		// Uses the filtered count, so the carousel covers only available vehicles.
		m_carousel.m_numItems = m_carDescriptionList.Length;
		m_carousel.SetItem( GameManager.Get.CurrentVehicle );
	}

	void OnDestroy()
	{
		// Unsubscribes so the event no longer points at this destroyed screen; skipped when the
		// analytics singleton no longer exists.
		if (ZalnoviaSingleton<ZalnoviaAnalytics>.Exists)
		{
			ZalnoviaSingleton<ZalnoviaAnalytics>.Get.ABTestDataReceived -= ApplyLatestABTestData;
		}
	}

	void ApplyLatestABTestData()
	{
		// Query individual vehicle A/B test data (their unlock points). This is stored with the key
		// "Vehicle.PointsToUnlock" where Vehicle corresponds to one of our vehicle names.
		for (int c = 0; c < m_carDescriptionList.Length; c++)
		{
			// A vehicle named "Truck" would be looked up under "Truck.PointsToUnlock".
			string vehicleKeyName = m_carDescriptionList[c].m_sName;
			// The current cost is passed as the default, so a vehicle with no A/B attribute keeps
			// its cost.
			m_carDescriptionList[c].m_nPointsToUnlock = ZalnoviaAnalytics.GetABTestAttributeInt(vehicleKeyName + ".PointsToUnlock", m_carDescriptionList[c].m_nPointsToUnlock);
			// Mirrors the cost into GameManager's list at the same index, which relies on the
			// order handed over in Awake.
			if (GameManager.Get.GetVehicleList() != null)
			{
				GameManager.Get.GetVehicleList()[c].m_nPointsToUnlock = m_carDescriptionList[c].m_nPointsToUnlock;
			}
		}
	}

	void Update()
	{}

	public override void OnPushed()
	{
		base.OnPushed();

		// reset carousel variables
		m_carouselDragged = m_carouselReleased = false;

		// check if vehicle has been set to start to focus on it
		if (!string.IsNullOrEmpty(GameManager.Get.StartingItem))
		{
			// Case-insensitive name match; when no name matches, the carousel keeps its current
			// item.
			for (int c = 0; c < m_carDescriptionList.Length; c++)
			{
				if (string.Compare(GameManager.Get.StartingItem.ToLower(), m_carDescriptionList[c].m_sName.ToLower()) == 0)
				{
					m_carousel.SetItem(c);
					break;
				}
			}
			// Cleared so that later visits to the screen do not jump to the same vehicle again.
			GameManager.Get.StartingItem = string.Empty;
		}
		else
		{
			m_carousel.SetItem(1);
		}
	}

	public override void OnPopped()
	{
		base.OnPopped();

		// Stops carousel motion while the screen is not shown.
		m_carousel.Stop();
	}

	public override void GuiUpdate()
	{
		if (GUIManager.Get)
		{
			// Styles are looked up lazily and cached, because the GUI manager or its skin may not
			// be ready when the screen is created; a style that was not found is looked up again
			// on the next frame.
			if (m_vehicleTitleStyle == null)
			{
				m_vehicleTitleStyle = GUIManager.Skin.FindStyle("Heading");
			}
			if (m_unlockButtonStyle == null)
			{
				m_unlockButtonStyle = GUIManager.Skin.FindStyle("UnlockText");
			}
			if (m_statTextStyle == null)
			{
				m_statTextStyle = GUIManager.Skin.FindStyle(m_statTextStyleName);
			}
			if (m_BuyTextStyle == null)
			{
				m_BuyTextStyle = GUIManager.Skin.FindStyle(m_BuyButtonTextStyle);
			}
			if (m_BuyLongTextStyle == null)
			{
				m_BuyLongTextStyle = GUIManager.Skin.FindStyle(m_BuyLongButtonTextStyle);
			}
		}

		// update input and carousel
		m_carousel.UpdateInput( ref m_carouselDragged, ref m_carouselReleased );
		// Runs after the input update so this frame's drag is part of the movement.
		m_carousel.Update();
	}

	protected override bool DrawMainArea(Vector2 areaScreenOffset)
	{
		// Nothing is drawn, and false is returned, when the base screen did not draw its area.
		if (!base.DrawMainArea(areaScreenOffset)) return false;

		// draw all carousel views
		float[] carPositions;
		// Each position is an item centre in screen-width units, which is why subtracting half the
		// item width and multiplying by Screen.width gives the item's left pixel edge.
		m_carousel.CalculatePoints(0.5f, out carPositions);
		float halfItemW = m_carousel.m_itemWidth * 0.5f;
		// Counts every position, including items that are off screen, so idz stays equal to the
		// vehicle index.
		int idz = 0;
		foreach (float c in carPositions)
		{
			// check to see whether the current item is within the range of the camera, if it is
			// then draw it
			if (c > -halfItemW &&
				c < 1f + halfItemW)
			{
				// An item is drawn when any part of it overlaps the screen: with m_itemWidth
				// 0.375, a centre at -0.1 lies above -0.1875 and is drawn from x = -0.2875 *
				// Screen.width.
				bool clicked = DrawCarouselItem(idz, (c - halfItemW) * Screen.width, m_fCarouselYPixels, m_carouselPanel.m_pixelRect.width, m_carouselPanel.m_pixelRect.height);
				if (clicked && !m_carouselDragged)
				{
					// An unlocked vehicle becomes the current one; a tap on a locked vehicle goes
					// to the purchase or locked-info flow.
					if (!GameManager.Get.IsVehicleLocked(idz))
					{
						GameManager.Get.CurrentVehicle = idz;					
					}
					else
					{
						PurchaseReaction(idz);
					}
				}
			}
			++idz;
		}

		// The dots sit m_fDotsHeightFromBottomBar above the bottom of the main area, in
		// screen-height fractions.
		m_carousel.DrawDots( m_carouselItemNonSelectIcon, m_carouselItemSelectIcon, ( ( FrontEnd.Get.m_mainAreaRect.height / Screen.height ) - FrontEnd.Get.m_fDotsHeightFromBottomBar ),
		FrontEnd.Get.m_fCarouselDotWidth, FrontEnd.Get.m_fCarouselDotSpace );		
		
		return true;
	}

	// returns true if the car was clicked
	bool DrawCarouselItem(int itemIdx, float x, float y, float width, float height)
	{
		// Returns true when this item's title area, buy button or "unlock all" card registers a
		// click; the caller decides what the click does.
		bool clicked = false;
		// GUI.color is global Unity GUI state, so it is saved here and restored after each
		// coloured draw.
		Color originalTextColor = GUI.color;
		GameManager gameMan = GameManager.Get;
		GUIManager guiMan = GUIManager.Get;

		if (gameMan!= null &&
			guiMan != null)
		{
			// Lock state and the current vehicle come from GameManager, not from the CarDescript
			// fields.
			bool locked = gameMan.IsVehicleLocked(itemIdx);
			bool active = itemIdx == gameMan.CurrentVehicle;
			CarDescript carDesc = m_carDescriptionList[itemIdx];
			Texture carBackground = carDesc.m_garageBackground;

			// An item is only drawn when it has a background texture.
			if (carDesc != null &&
				carBackground != null)
			{
				Rect carRect = new Rect( x, y, width, height);

				// draw background
				if (carBackground != null)
				{
					GUI.DrawTexture(carRect, carBackground);
				}

				// The unlock type also comes from GameManager; k_eUnlockAll items draw an "unlock
				// all" card in place of a title, stats and skins.
				EUnlockType unlocType = gameMan.GetVehicleUnlockType(itemIdx);

				// group vehicle
				GUI.BeginGroup(carRect);

				// Only the current vehicle gets the glow, and "unlock all" cards never do.
				if (unlocType != EUnlockType.k_eUnlockAll)
				{
					// draw selected glow background
					if (active)
					{
						if (m_titleGlow != null)
						{
							m_titleGlow.Draw(m_colorTitleSelectGlow);
						}
						else
						{
							Debug.LogError("Title glow doesn't exist at index '" + itemIdx.ToString() + "'");
						}
					}
				}

				// draw skin rect
				if (locked || unlocType == EUnlockType.k_eUnlockAll)
				{
					// Locked vehicles and the "unlock all" card share the same look: the locked
					// skin, the bottom bar and the padlock.
					Texture lockedSkin = carDesc.m_lockedSkin;
					if (lockedSkin != null)
					{
						if (m_skinLayout != null)
						{
							GUI.DrawTexture(m_skinLayout.m_pixelRect, lockedSkin);
						}
						else
						{
							Debug.LogError("Skin layout is null at index '" + itemIdx.ToString() + "'");
						}
					}
					
					if (m_garageBottomBar != null)
					{
						if (m_garageBottomBar.m_texture != null)
						{
							GUI.DrawTexture(m_garageBottomBar.m_pixelRect, m_garageBottomBar.m_texture);
						}
						else
						{
							Debug.LogError("Garage bottom bar texture is null at index '" + itemIdx.ToString() + "'");
						}
					}
					else
					{
						Debug.LogError("Garage bottom bar is null at index '" + itemIdx.ToString() + "'");
					}

					if (m_padlock != null)
					{
						if (m_padlock.m_texture != null)
						{
							GUI.DrawTexture(m_padlock.m_pixelRect, m_padlock.m_texture);
						}
					}
					else
					{
						Debug.LogError("Padlock GUIImage is null at index '" + itemIdx.ToString() + "'");
					}
				}
				else
				{
					// draw currently selected skin
					int currentSkin = gameMan.CurrentSkin;
					if (carDesc.m_skins != null)
					{
						if (m_skinLayout != null)
						{
							if (gameMan.CurrentSkin >= 0 && carDesc.m_skins.Length > currentSkin)
							{
								GUI.DrawTexture(m_skinLayout.m_pixelRect, carDesc.m_skins[currentSkin]);
							}
						}
						else
						{
							Debug.LogError("Skin layout is null at index '" + itemIdx.ToString() + "'");
						}
					}
					else
					{
						Debug.LogError("Car description skins array not initialised at index '" + itemIdx.ToString() + "'");
					}
				}

				if (unlocType != EUnlockType.k_eUnlockAll)
				{
					if (m_vehicleSelectedTitleBackgrnd != null &&
						m_vehicleLockedTitleBackgrnd != null &&
						m_vehicleUnlockedTitleBackgrnd != null)
					{
						// Selected wins over locked, which wins over unlocked.
						Texture btnTexture = (active ? m_vehicleSelectedTitleBackgrnd : (locked ? m_vehicleLockedTitleBackgrnd : m_vehicleUnlockedTitleBackgrnd));
						Rect textRect;
						textRect = new Rect();
						if (m_carouselPanel != null)
						{
							Rect clickableRect = m_carouselPanel.m_pixelRect;
							// The panel was laid out at 0,0, so its rect and the bottom bar's yMin
							// are in this group's local space; the tap area runs from the top of
							// the card down to the top of the bottom bar (with yMin 400 the height
							// is 400), or covers the whole card while the super cop consumable is
							// active.
							float workingHeight = 0;
							if (m_garageBottomBar != null)
							{
								Rect bottomBarRect = m_garageBottomBar.m_pixelRect;
								bool superCopActive = gameMan.IsConsumableActive(GameManager.EConsumableType.k_eSuperCop);
								workingHeight = superCopActive ? clickableRect.height : bottomBarRect.yMin;
							}
							else
							{
								Debug.LogError("Garage bottom bar is null at index '" + itemIdx.ToString() + "'");
							}
							Rect clickableRectRestricted = new Rect(clickableRect.x, clickableRect.y, clickableRect.width, workingHeight);
							// The title capsule is drawn as the button face, and textRect receives
							// the area for the name; the last flag is true only for an unlocked
							// vehicle that is not selected.
							clicked = guiMan.GUIHoldableButton(clickableRectRestricted, Vector2.zero, m_titleCapsule.m_pixelRect, btnTexture, !active && !locked, out textRect, false);
						}
						else
						{
							Debug.LogError("Carousel panel is null at index '" + itemIdx.ToString() + "'");
						}
						
						GUI.color = locked ? m_colorTitleTextLocked : m_colorTitleTextUnlocked;
						// Moves the name down by a fraction of the text rect height.
						textRect.y += m_fTitleTextYOffset * textRect.height;

						// draw car name
						string carName = gameMan.GetVehicleName(itemIdx);
						// The product id is used only to look up the rental quantity below.
						string carProduct = gameMan.GetVehicleProductId(itemIdx);
						if (!string.IsNullOrEmpty(carName) && m_vehicleTitleStyle != null)
						{
							GUI.Label(textRect, carName, m_vehicleTitleStyle);
						}
						GUI.color = originalTextColor;

						// draw locked information
						if (locked)
						{
							if (m_unlockTextFull != null)
							{
								if (m_unlockButtonStyle != null)
								{
									int hiTurboCost = gameMan.GetVehiclePointsToUnlock(itemIdx);
									// With a cost of 25 the text is the localised unlock word, the
									// ".." placeholder, then 25, each separated by two spaces.
									m_unlockTextFull.m_sText = g_sUnlock + "  " + k_sUnlockImageReplaceWord + "  " + hiTurboCost;

									if (m_unlockText != null && m_carouselPanel != null)
									{
										float unlockTextXPosFactor = 0.0f;
										float unlockTextYPosFactor = 0.05f;
										float textOffsetX = 0;
										float textOffsetY = 0;
										GUIContent content = new GUIContent(m_unlockTextFull.m_sText);
										Vector2 size = m_unlockButtonStyle.CalcSize(content);
										// Buyable vehicles centre the text on 29% of the panel
										// width (x = panel x + 0.29 * width - half the text width;
										// a 480-pixel panel and 120-pixel text give x = 79.2);
										// other vehicles span the whole panel from its left edge.
										// In both cases the text is vertically centred 5% of the
										// way down the unlock text rect.
										if (carDesc.m_bCanBuy)
										{
											unlockTextXPosFactor = k_fCanBuyUnlockTextXPosFactor;
											unlockTextYPosFactor = 0.05f;
											textOffsetX = size.x * 0.5f;
										}
										textOffsetY = size.y * 0.5f;

										m_unlockTextFull.m_pixelRect.x = m_carouselPanel.m_pixelRect.x + m_carouselPanel.m_pixelRect.width * unlockTextXPosFactor - textOffsetX;
										m_unlockTextFull.m_pixelRect.y = m_unlockText.m_pixelRect.y + m_unlockText.m_pixelRect.height * unlockTextYPosFactor - textOffsetY;
										m_unlockTextFull.m_pixelRect.width = m_carouselPanel.m_pixelRect.width;
										m_unlockTextFull.m_pixelRect.height = m_unlockText.m_pixelRect.height;
									}
									else
									{
										Debug.LogError("Unlock text or carousel panel are null at index '" + itemIdx.ToString() + "'");
									}

									// The style is shared, so its alignment is saved here before
									// it is changed for this item.
									TextAnchor oldUnlockTextAlignment = m_unlockButtonStyle.alignment;

									if (carDesc.m_bCanBuy)
									{
										m_unlockButtonStyle.alignment = TextAnchor.MiddleLeft;
									}
									else
									{
										m_unlockButtonStyle.alignment = TextAnchor.MiddleCenter;
									}

									if (unlocType == EUnlockType.k_eRental)
									{
										// The rental text is formatted with the quantity of the
										// default rental period and drawn in m_rentalText's own
										// rect, with only its y recentred like the unlock text.
										int nQuantity = gameMan.GetProductQuantity(carProduct, gameMan.DefaultRentalPeriod);
										string sText = string.Format(g_sRental, nQuantity);
										if (m_rentalText != null && m_carouselPanel != null)
										{
											float unlockTextYPosFactor = 0.05f;
											GUIContent content = new GUIContent(sText);
											Vector2 size = m_unlockButtonStyle.CalcSize(content);
											float textOffsetY = size.y * 0.5f;
											m_rentalText.m_pixelRect.y = m_unlockText.m_pixelRect.y + m_unlockText.m_pixelRect.height * unlockTextYPosFactor - textOffsetY;
										}
										else
										{
											Debug.LogError("Unlock text or carousel panel are null at index '" + itemIdx.ToString() + "'");
										}
										m_rentalText.DrawText(sText, m_unlockButtonStyle, m_colorUnlockText);
									}
									else
									{
										// Purchase-only vehicles show no unlock text; star
										// vehicles get the star image and every other type the
										// donut image.
										if (unlocType != EUnlockType.k_ePurchaseOnly)
										{
											GUIManager.GUIImage [] replaceIcon = m_unlockReplaceStar;
											if (unlocType != EUnlockType.k_eStar)
											{
												replaceIcon = m_unlockReplaceDonut;
											}
											if (replaceIcon != null)
											{
												m_unlockTextFull.Draw( m_unlockButtonStyle, m_colorUnlockText, m_unlockSearchWords, replaceIcon, false, false );
											}
											else
											{
												Debug.LogError("Unlock replace icon is null at index '" + itemIdx.ToString() + "'");
											}
											m_unlockButtonStyle.alignment = oldUnlockTextAlignment;
										}
									}
								}
							}
							else
							{
								Debug.LogError("Unlock text full is null at index '" + itemIdx.ToString() + "'");
							}
						}
					}
					else
					{
						Debug.LogError("Vehicle selected title background, locked title background or unlocked title background is null at index '" + itemIdx.ToString() + "'");
					}

					// stats
					if (m_statList != null)
					{
						// Stat values pick meter textures as described on m_statList.
						Texture	l_speedStat = carDesc.m_nSpeed == 6 ? m_statList[carDesc.m_nSpeed-2].m_superCopTexture : m_statList[carDesc.m_nSpeed-1].m_texture;
						if ( m_speedStatBox != null && l_speedStat != null )
						{
							GUI.Label( m_speedStatBox.m_pixelRect, l_speedStat );
						}
						else
						{
							Debug.LogError("Speed stat box or speed stat texture are null at index '" + itemIdx.ToString() + "'");
						}

						Texture l_healthStat = carDesc.m_nHealth == 6 ? m_statList[carDesc.m_nHealth-2].m_superCopTexture : m_statList[carDesc.m_nHealth-1].m_texture;
						if ( m_healthStatBox != null && l_healthStat != null )
						{
							GUI.Label( m_healthStatBox.m_pixelRect, l_healthStat );
						}
						else
						{
							Debug.LogError("Health stat box or health stat texture are null at index '" + itemIdx.ToString() + "'");
						}

						Texture l_attackStat = carDesc.m_nAttack == 6 ? m_statList[carDesc.m_nAttack-2].m_superCopTexture : m_statList[carDesc.m_nAttack-1].m_texture;
						if ( m_attackStatBox != null && l_attackStat != null )
						{
							GUI.Label( m_attackStatBox.m_pixelRect, l_attackStat );
						}
						else
						{
							Debug.LogError("Attack stat box or attack stat texture are null at index '" + itemIdx.ToString() + "'");
						}
					}
					else
					{
						Debug.LogError("Stat list is null at index '" + itemIdx.ToString() + "'");
					}
					
					// Labels are drawn right-aligned, and the shared style's alignment and
					// GUI.color are restored afterwards.
					if (m_statTextStyle != null)
					{
						GUI.color = m_statTextColor;
						TextAnchor textAlignment = m_statTextStyle.alignment;
						m_statTextStyle.alignment = TextAnchor.MiddleRight;
						if ( m_speedStatTextBox != null )
						{
							GUI.Label( m_speedStatTextBox.m_pixelRect, g_sSpeedLabel, m_statTextStyle );
						}
						else
						{
							Debug.LogError("Speed stat text box or its pixel rect are null at index '" + itemIdx.ToString() + "'");
						}

						if ( m_healthStatTextBox != null )
						{
							GUI.Label( m_healthStatTextBox.m_pixelRect, g_sHealthLabel, m_statTextStyle );
						}
						else
						{
							Debug.LogError("Health stat text box or its pixel rect are null at index '" + itemIdx.ToString() + "'");
						}

						if ( m_attackStatTextBox != null )
						{
							GUI.Label( m_attackStatTextBox.m_pixelRect, g_sAttackLabel, m_statTextStyle );
						}
						else
						{
							Debug.LogError("Attack stat text box or its pixel rect are null at index '" + itemIdx.ToString() + "'");
						}
						m_statTextStyle.alignment = textAlignment;
						GUI.color = originalTextColor;
					}
				}
				else
				{
					// Locked "unlock all" card: the localised text is drawn at the top of the skin
					// area, and a click is a raw mouse-down inside the tap area rather than a
					// button press.
					if (locked)
					{
						if (m_carouselPanel != null)
						{
							if (m_unlockTextFull != null && m_unlockText != null && m_skinLayout != null)
							{
								m_unlockTextFull.m_pixelRect.x = m_carouselPanel.m_pixelRect.x;
								m_unlockTextFull.m_pixelRect.y = m_skinLayout.m_pixelRect.y;
								m_unlockTextFull.m_pixelRect.width = m_carouselPanel.m_pixelRect.width;
								m_unlockTextFull.m_pixelRect.height = m_unlockText.m_pixelRect.height;
								if (m_unlockButtonStyle != null)
								{
									TextAnchor oldUnlockTextAlignment = m_unlockButtonStyle.alignment;
									m_unlockButtonStyle.alignment = TextAnchor.UpperCenter;
									m_unlockTextFull.m_sText = g_sUnlockAll;
									m_unlockTextFull.Draw(m_unlockButtonStyle, m_ColorUnlockAllText);
									m_unlockButtonStyle.alignment = oldUnlockTextAlignment;
								}
							}
							else
							{
								Debug.LogError("Unlock text full, unlock text or skin layout are null at index '" + itemIdx.ToString() + "'");
							}
	
							if (Input.GetMouseButton(0))
							{
								Rect clickableRect = m_carouselPanel.m_pixelRect;
								float workingHeight = 0;
								if (m_garageBottomBar != null)
								{
									Rect bottomBarRect = m_garageBottomBar.m_pixelRect;
									bool superCopActive = gameMan.IsConsumableActive(GameManager.EConsumableType.k_eSuperCop);
									workingHeight = superCopActive ? clickableRect.height : bottomBarRect.yMin;
								}
								else
								{
									Debug.LogError("Garage bottom bar is null at index '" + itemIdx.ToString() + "'");
								}
								Rect clickableRectRestricted = new Rect(clickableRect.x, clickableRect.y, clickableRect.width, workingHeight);
								clicked = clickableRectRestricted.Contains(Event.current.mousePosition);
							}			
						}					
					}
					else
					{
						// An unlocked "unlock all" card shows a non-interactive bought button
						// whose return value is ignored, so it never reports a click.
						if (m_BoughtButton != null)
						{
							if( m_BoughtButton.m_texture != null )
							{
								Rect textRect;
								GUIManager.Get.GUIHoldableButton(m_BoughtButton.m_pixelRect, Vector2.zero, m_BoughtButton.m_pixelRect, m_BoughtButton.m_texture, false, out textRect, false);

								GUI.color = m_BoughtColour;

								Rect offsettedRect = new Rect(textRect.x + m_fBoughtButtonTextOffsetX * textRect.width, textRect.y + m_fBoughtButtonTextOffsetY * textRect.height, textRect.width, textRect.height);

								// Text of 5 characters or fewer uses m_BuyTextStyle; 6 or more
								// uses m_BuyLongTextStyle, and nothing is drawn when the chosen
								// style was not found.
								if (m_sBoughtText.Length > 5)
								{
									if( m_BuyLongTextStyle != null )
									{
										GUI.Label(offsettedRect, m_sBoughtText, m_BuyLongTextStyle);
									}
								}
								else if( m_BuyTextStyle != null )
								{
									GUI.Label(offsettedRect, m_sBoughtText, m_BuyTextStyle);
								}
			

								GUI.color = originalTextColor;
							}
							else
							{
								Debug.LogError("Bought button texture is null at index '" + itemIdx.ToString() + "'");
							}
						}
					}
				}

				// Skin buttons appear only on unlocked ordinary vehicles, and not while the super
				// cop consumable is active.
				if (unlocType != EUnlockType.k_eUnlockAll && !locked && !gameMan.IsConsumableActive(GameManager.EConsumableType.k_eSuperCop))
				{
					// skins (the first button selects the default skin)
					if (m_skinButtons != null && m_skinButtonsDisabled != null)
					{
						for (int idx = 0; idx < m_skinButtons.Length; ++idx)
						{
							// Button 0 (the default skin, index -1) is always offered; any other
							// button shows only when its skin is unlocked and otherwise draws
							// m_skinEmpty.
							int skinIdx = idx - 1;
							bool skinLocked = gameMan.IsVehicleSkinLocked(skinIdx);
							if (idx == 0 || !skinLocked)
							{
								if (m_skinButtons[idx] != null)
								{
									Rect textRect;
									// The selected button is the one at CurrentSkin + 1: with
									// CurrentSkin 2, button 3 uses its enabled texture and the
									// others use their disabled textures.
									Texture skinBtnTexture = (idx == gameMan.CurrentSkin+1 ? m_skinButtons[idx].m_texture : m_skinButtonsDisabled[idx]);

									if (skinBtnTexture != null)
									{
										bool skinClicked = guiMan.GUIHoldableButton(m_skinButtons[idx].m_pixelRect, Vector2.zero, m_skinButtons[idx].m_pixelRect,
																					skinBtnTexture,
																					!locked, out textRect, false);
										if (skinClicked && !m_carouselDragged)
										{
											// A skin tap changes only the skin, not the item's
											// click result, so it does not also select the
											// vehicle.
											gameMan.CurrentSkin = skinIdx;
											active = false;
										}
									}
									else
									{
										Debug.LogError("Skin button texture not found/selected at index '" + itemIdx.ToString() + "'");
									}
								}
								else
								{
									Debug.LogError("Skin button '" + idx.ToString() + "' is null at index '" + itemIdx.ToString() + "'");
								}
							}
							else
							{
								if (m_skinEmpty != null)
								{
									GUI.DrawTexture(m_skinButtons[idx].m_pixelRect, m_skinEmpty);
								}
							}
						}
					}
					else
					{
						Debug.LogError("Skin buttons or skin buttons disabled array are null at index '" + itemIdx.ToString() + "'");
					}
				}

				// draw button to buy the vehicle from the store
				if (locked && carDesc.m_bCanBuy)
				{
					// Buy button for locked vehicles that can be bought with money.
					Texture backTexture = m_BuyNowUnselectedButtonBackgrnd;
					if (backTexture)
					{
						Rect titleRect;
						// Same tap area as the title: down to the bottom bar's top, or the full
						// card while super cop is active.
						Rect clickableRect = new Rect(m_carouselPanel.m_pixelRect.x,
							                          m_carouselPanel.m_pixelRect.y,
													  m_carouselPanel.m_pixelRect.width,
													  (gameMan.IsConsumableActive(GameManager.EConsumableType.k_eSuperCop) ? m_carouselPanel.m_pixelRect.height : m_garageBottomBar.m_pixelRect.yMin));
						bool titleClicked = guiMan.GUIHoldableButton(clickableRect, Vector2.zero, m_BuyNowCapsule.m_pixelRect, backTexture, !active && !locked, out titleRect, false);
						// While the mouse is held, a click counts only when the pointer is inside
						// the returned title rect.
						if (Input.GetMouseButton(0))
						{
							titleClicked = titleRect.Contains(Event.current.mousePosition);
						}
						// The buy button can only add a click; it never clears one from the title.
						if (!clicked && titleClicked)
						{
							clicked = titleClicked;
						}
						// Taken before the label offsets below so that the price is offset from
						// the unshifted rect.
						Rect storeTextRect = titleRect;
						GUI.color = m_ProductColor;
						string bottomText = "Buy";
						titleRect.x += m_fBuyNowTextXOffset * titleRect.width;
						titleRect.y += m_fBuyNowTextYOffset * titleRect.height;
						if (bottomText.Length > 5)
						{
							if (m_BuyLongTextStyle != null)
							{
								GUI.Label(titleRect, bottomText, m_BuyLongTextStyle);
							}
						}
						else if (m_BuyTextStyle != null)
						{
							GUI.Label(titleRect, bottomText, m_BuyTextStyle);
						}
						GUI.color = m_BuyColor;
						// Price text comes from the store id set in Awake; an empty result shows
						// "Buy".
						string productPrice = gameMan.GetStoreProductPriceFull(carDesc.m_sStoreId);
						if (string.IsNullOrEmpty(productPrice))
						{
							productPrice = "Buy";
						}
						storeTextRect.x += m_fBuyNowCostTextXOffset * storeTextRect.width;
						storeTextRect.y += m_fBuyNowCostTextYOffset * storeTextRect.height;
						if (productPrice.Length > 5)
						{
							if (m_BuyLongTextStyle != null)
							{
								GUI.Label(storeTextRect, productPrice, m_BuyLongTextStyle);
							}
						}
						else if (m_BuyTextStyle != null)
						{
							GUI.Label(storeTextRect, productPrice, m_BuyTextStyle);
						}
						GUI.color = originalTextColor;
					}
					else
					{
						Debug.LogError("Title back texture is null at index '" + itemIdx.ToString() + "'");
					}
				}

				// end group
				GUI.EndGroup();
			}
			else
			{
				Debug.LogError("Car description at index '" + itemIdx.ToString() + "' is null or the garage background is null!");
			}
		}
		else
		{
			Debug.LogError("Game manager or GUI Manager at index '" + itemIdx.ToString() + "' doesn't exist!");
		}
		return clicked;
	}

	private void PurchaseReaction(int nOptionIndex)
	{
		// A negative index does nothing.
		if (nOptionIndex >= 0)
		{
			// Rental, purchase-only, "unlock all" and buyable vehicles open the store purchase for
			// the vehicle's store id.
			if (m_carDescriptionList[nOptionIndex].m_unlockType == EUnlockType.k_eRental || 
				m_carDescriptionList[nOptionIndex].m_unlockType == EUnlockType.k_ePurchaseOnly || 
				m_carDescriptionList[nOptionIndex].m_unlockType == EUnlockType.k_eUnlockAll ||
				m_carDescriptionList[nOptionIndex].m_bCanBuy)
			{
				GameManager.Get.StartPurchaseStoreProduct(m_carDescriptionList[nOptionIndex].m_sStoreId);
			}
			else if (m_carDescriptionList[nOptionIndex].m_unlockType == EUnlockType.k_eDonut)
			{
				// Donut vehicles pass the number of donut-completed levels still needed.
				LaunchLockedReactionPanel(FrontEnd.ELockedReactionPanelType.k_eDonutVehicle, m_carDescriptionList[nOptionIndex].m_nPointsToUnlock - GameManager.Get.GetNumLevelsDonutsCompleted());
			}
			else
			{
				// Other vehicles pass the cost minus half of CurrentPoints, with integer division:
				// a cost of 10 and 7 points gives 10 - 3 = 7.
				LaunchLockedReactionPanel(FrontEnd.ELockedReactionPanelType.k_eVehicle, m_carDescriptionList[nOptionIndex].m_nPointsToUnlock - GameManager.Get.CurrentPoints / 2);
			}
		}
	}

	public CarDescript GetCarDescription(int carIndex)
	{
		// An out-of-range index falls back to the first vehicle, so the list must hold at least
		// one entry.
		if ((carIndex < 0) || (carIndex >= m_carDescriptionList.Length))
		{
			return m_carDescriptionList[0];
		}
		return m_carDescriptionList[carIndex];
	}
}
