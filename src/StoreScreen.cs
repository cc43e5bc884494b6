/*
 * Shows a horizontally scrolling carousel of purchasable store groups and turns button presses
 * into store purchases, reward grants or incentive videos. Awake localises the configured texts
 * and registers every cleared group's products with ZalnoviaStore. Start sizes the carousel panel,
 * sorts the groups by priority and subscribes to GameManager's store-setup event so quantities and
 * visibility are refreshed once store data arrives. Each time the screen is pushed, visibility is
 * recomputed from A/B test values and store contents, and the start item is chosen. GuiUpdate
 * feeds input to the carousel and DrawMainArea draws only the visible groups, so visible positions
 * and array indices differ whenever a group is hidden.
 */
using UnityEngine;

public class StoreScreen : BaseMainMenuScreen 
{
	public enum EUnlockType      {
		k_eStar, k_eDonut,
	}
	/// <summary>
	/// Picks how a press on an item's buy button is handled: k_eStore starts a store purchase,
	/// k_eReward grants m_sRewardId directly, and k_eVideo shows an incentive video.
	/// </summary>
	public enum StoreTransactionType {
		k_eStore, k_eReward, k_eVideo,
	}
	/// <summary>
	/// Replenishable items always show a buy button and prefix their label with the quantity;
	/// non-replenishable items switch to the disabled bought button once they are no longer
	/// available.
	/// </summary>
	public enum EProductType
	{
		NonReplenishable,
		Replenishable
	}
	
	[System.Serializable]
	public class PurchaseStoreItemDescript 
	{
		/// <summary>
		/// Overwritten in Awake with m_sGoogleStoreId, and that value is the id every lookup,
		/// registration and purchase in this class uses.
		/// </summary>
		public string m_sStoreId;
		public string m_sRewardId = string.Empty;
		public string m_siOSStoreId, m_sAmazonStoreId, m_sGoogleStoreId;
		public StoreTransactionType m_transactionType;
		public GUIManager.GUIImage m_buyButton;
		public Vector2 m_buyTextOffset;
		public string m_sProductText = string.Empty;
		public string m_sBuyText = string.Empty;
		/// <summary>
		/// Sent as the amount for AddProduct and ProvideReward. For replenishable groups it is
		/// replaced by GameManager's value whenever that value is not -1.
		/// </summary>
		public int m_nQuantity = 1;
		public GUIManager.GUIImage m_boughtButton;
		public Vector2 m_productTextOffset;
		public string m_sBoughtText = string.Empty;
		public Vector2 m_boughtTextOffset;
	}
	
	[System.Serializable]
	public class StoreGroupDescript
	{
		public string m_sName;			// Identifies store entry (see ".ClearedForSale" for A/B testing)
		public GUIManager.GUIText m_description;
		[System.NonSerialized]
		public bool m_bDescriptionParsed;
		public string m_sStoreIconLocalisedName;
		public Texture m_storeIcon;
		public PurchaseStoreItemDescript[] m_purchasableItemDescriptionList;
		/// <summary>
		/// Only consulted for k_eReward presses, where it requires Web.InternetAvailable before the
		/// reward is granted.
		/// </summary>
		public bool m_bRequiresNetwork = true;
		public EProductType m_eProductType = EProductType.Replenishable;
		public bool m_bClearedForSale = true;
		/// <summary>
		/// Sort key used in Start, ascending, so a group left at int.MaxValue is placed after every
		/// group that has a priority set.
		/// </summary>
		public int m_nPriority = int.MaxValue;
		public bool m_bShowIfStoreUnavailable = true;
		[System.NonSerialized]
		public bool m_bVisible = true;
		[System.NonSerialized]
		public string m_sVideoDescriptionFormat;
	}
	
    private const string k_sMenuLanguageSheet = "MenuScreens";
    private const string k_sStoreLanguageSheet = "Store";
    /// <summary>
    /// Static, so the unavailable dialog text is localised only once across every StoreScreen
    /// instance; after that g_sStoreUnavailableDialog holds the localised string rather than the
    /// key.
    /// </summary>
    static bool g_bLocalisedGlobals = false;
    private static string g_sStoreUnavailableDialog = "STORE_UNAVAILABLE_DIALOG";
    /// <summary>
    /// While true, DrawMainArea draws only the OK dialog and the carousel is neither drawn nor
    /// accepts presses.
    /// </summary>
    private bool m_bShowStoreUnavailableDialog = false;

    private GUIStyle m_buyTextStyle, m_buyLongTextStyle, m_storeTextStyle, m_descriptionTextStyle;
    private GUIManager.GUIImage m_carouselPanel;

    public GuiCarousel m_carousel = new GuiCarousel();
    public GUIStyle m_carouselStyle;

    public float m_fCarouselMaxHeight = 0.95f;

    public Texture m_carouselItemBackground;
    public StoreGroupDescript[] m_storeGroupDescriptionList;

    public Texture m_carouselItemSelectIcon, m_carouselItemNonSelectIcon;

    public Color m_buyColor = Color.white;
    public Color m_productColor = Color.white;
    public Color m_boughtColor = Color.white;
    public Color m_storeUnavialableColor = Color.white;
    public Color m_descriptionColor = Color.white;

    public string m_buyButtonTextStyle = "GarageButton";
    public string m_buyLongButtonTextStyle = "Body";
    public string m_storeButtonTextStyle = "GarageButton";
    public string m_descriptionButtonTextStyle = "Fine";

	private float m_fCarouselYPixels;
	/// <summary>
	/// Filled by GuiCarousel.UpdateInput each GUI update; DrawCarouselItem ignores button presses
	/// while m_carouselDragged is set so a swipe does not buy anything.
	/// </summary>
	private bool m_carouselDragged, m_carouselReleased;
	private bool m_bIncentiveVideoAvailable = false;
    private string m_sIncentiveVideoName = string.Empty;
    private string m_sIncentiveVideoAmount = string.Empty;
	
	
	void Awake()
	{	
        if (!g_bLocalisedGlobals)
        {
            g_sStoreUnavailableDialog = ZalnoviaCore.Localise(g_sStoreUnavailableDialog, k_sMenuLanguageSheet);
            g_bLocalisedGlobals = true;
        }
               
        for (int i = 0; i < m_storeGroupDescriptionList.Length; ++i )
        {
            // Texts are replaced in place by their localised versions, so Awake must run only once
            // per object or an already localised string would be passed to Localise again.
            m_storeGroupDescriptionList[i].m_description.m_sText = ZalnoviaCore.Localise(m_storeGroupDescriptionList[i].m_description.m_sText, k_sStoreLanguageSheet);
            for (int j = 0; j < m_storeGroupDescriptionList[i].m_purchasableItemDescriptionList.Length; ++j)
            {
                m_storeGroupDescriptionList[i].m_purchasableItemDescriptionList[j].m_sProductText = ZalnoviaCore.Localise(m_storeGroupDescriptionList[i].m_purchasableItemDescriptionList[j].m_sProductText, k_sStoreLanguageSheet);
                m_storeGroupDescriptionList[i].m_purchasableItemDescriptionList[j].m_sBuyText = ZalnoviaCore.Localise(m_storeGroupDescriptionList[i].m_purchasableItemDescriptionList[j].m_sBuyText, k_sStoreLanguageSheet);
                m_storeGroupDescriptionList[i].m_purchasableItemDescriptionList[j].m_sBoughtText = ZalnoviaCore.Localise(m_storeGroupDescriptionList[i].m_purchasableItemDescriptionList[j].m_sBoughtText, k_sStoreLanguageSheet);
            }
            if (m_storeGroupDescriptionList[i].m_storeIcon == null)
            {
                // An icon assigned in the inspector takes precedence over the localised asset
                // lookup.
                m_storeGroupDescriptionList[i].m_storeIcon = ZalnoviaCore.LocaliseAsset(m_storeGroupDescriptionList[i].m_sStoreIconLocalisedName) as Texture;
            }
            foreach (PurchaseStoreItemDescript descript in m_storeGroupDescriptionList[i].m_purchasableItemDescriptionList)
            {
                descript.m_sStoreId = descript.m_sGoogleStoreId;
            }
        }
		m_bDrawTopBar = false;
		// Registers products using the serialized m_bClearedForSale values, because the A/B test
		// override is first applied in Start.
		AddStoreProducts();
        // Matched by the unsubscription in OnDestroy.
        ZalnoviaAds.UpdateVideoDetails += CheckIncentiveVideoDetails;
	}
	
	void Start()
	{
		// Available height is the main area plus the top bar, minus the vertical space kept for
		// the position dots below the carousel.
		float height = FrontEnd.Get.m_mainAreaRect.height + FrontEnd.Get.m_topBar.m_pixelRect.height;
        height -= FrontEnd.Get.m_fDotsHeightFromBottomBar * Screen.height + FrontEnd.Get.m_fCarouselDotWidth * Screen.width;

        m_carouselPanel = new GUIManager.GUIImage();
        m_carouselPanel.m_fPosX = 0.0f;
        m_carouselPanel.m_fPosY = 0.0f;
        m_carouselPanel.m_fWidth = m_carousel.m_itemWidth;
        m_carouselPanel.m_fAspectRatio = m_carousel.m_itemAspect;
        // The panel is sized from the carousel's item width and aspect ratio and limited to
        // m_fCarouselMaxHeight of the available height.
        m_carouselPanel.ComputeRect(null, height* m_fCarouselMaxHeight);

        // Adjust carousel to match the article image width
        m_carousel.m_itemWidth = m_carouselPanel.m_pixelRect.width / Screen.width;
        // Spacing is scaled by the same ratio the width changed by; for example, a configured
        // width of 0.8 that fits as 600 pixels on a 1000-pixel screen gives an item width of 0.6
        // and multiplies the spacing by 0.75.
        m_carousel.m_itemSpacing *= m_carousel.m_itemWidth / m_carouselPanel.m_fWidth;

		// Centres the panel vertically: 900 pixels available with an 800-pixel panel gives a top
		// offset of 50.
		m_fCarouselYPixels = (height - m_carouselPanel.m_pixelRect.height) * 0.5f;

		// Temporary count that CheckStoreProductAvailabilty overwrites at once with the number of
		// visible groups.
		m_carousel.m_numItems = m_storeGroupDescriptionList.Length;

		CheckStoreProductAvailabilty();
		foreach (StoreGroupDescript desc in m_storeGroupDescriptionList)
        {
            if (desc.m_description != null)
            {
                // Descriptions and buttons are laid out relative to the carousel panel, matching
                // the GUI.BeginGroup in DrawCarouselItem that makes the panel's corner the origin.
                desc.m_description.ComputeRect(m_carouselPanel, -1.0f);
            }
            foreach (PurchaseStoreItemDescript innerDesc in desc.m_purchasableItemDescriptionList)
            {
                innerDesc.m_buyButton.ComputeRect(m_carouselPanel, -1.0f);
                innerDesc.m_boughtButton.ComputeRect(m_carouselPanel, -1.0f);
                if (desc.m_eProductType == StoreScreen.EProductType.Replenishable)
                {
                    int nQuantity = GameManager.Get.GetProductQuantity(innerDesc.m_sStoreId, innerDesc.m_nQuantity);
                    // -1 means GameManager has no quantity for this id, so the configured quantity
                    // is kept.
                    if (nQuantity != -1)
                    {
                        innerDesc.m_nQuantity = nQuantity;
                    }
                }

            }
		}
        // Store data may arrive after Start, so quantities and visibility are refreshed again when
        // GameManager reports the store as set up.
        GameManager.Get.StoreHasBeenSetup += SetupConumerableQuantities;
        GameManager.Get.StoreHasBeenSetup += CheckStoreProductAvailabilty;

        // Sorting reorders the array after visibility and layout were computed; those values live
        // on each group object, so they move with it, but any index into the array refers to the
        // sorted order from here on.
        System.Array.Sort(m_storeGroupDescriptionList, (i1, i2) =>
        {
            return i1.m_nPriority.CompareTo(i2.m_nPriority);
        });

        // Repeats the quantity lookup above now that the groups are sorted.
        SetupConumerableQuantities();
	}

    void OnDestroy()
    {
        // Unsubscribes from GameManager only when Exists returns true, so Get is not called
        // otherwise.
        if (GameManager.Exists())
        {
            GameManager.Get.StoreHasBeenSetup -= SetupConumerableQuantities;
            GameManager.Get.StoreHasBeenSetup -= CheckStoreProductAvailabilty;
        }
        ZalnoviaAds.UpdateVideoDetails -= CheckIncentiveVideoDetails;
    }

    void AddStoreProducts()
    {
        foreach (StoreGroupDescript desc in m_storeGroupDescriptionList)
        {
            if (desc.m_bClearedForSale)
            {
                foreach (PurchaseStoreItemDescript descr in desc.m_purchasableItemDescriptionList)
                {
                    bool bReplenishable = desc.m_eProductType == StoreScreen.EProductType.Replenishable;

                    ZalnoviaSingleton<ZalnoviaStore>.Get.AddProduct(descr.m_sStoreId, descr.m_nQuantity, bReplenishable);
                }
            }
        }

    }

    /// <summary>
    /// Same quantity refresh as in Start, run as a StoreHasBeenSetup handler; only replenishable
    /// groups are changed, and a result of -1 keeps the current quantity.
    /// </summary>
    void SetupConumerableQuantities()
    {
        foreach (StoreGroupDescript desc in m_storeGroupDescriptionList)
        {
            foreach (PurchaseStoreItemDescript innerDesc in desc.m_purchasableItemDescriptionList)
            {
                if (desc.m_eProductType == StoreScreen.EProductType.Replenishable)
                {
                    int nQuantity = GameManager.Get.GetProductQuantity(innerDesc.m_sStoreId, innerDesc.m_nQuantity);
                    if (nQuantity != -1)
                    {
                        innerDesc.m_nQuantity = nQuantity;
                    }
                }
            }
        }

    }

	void Update()
	{
	}

    public override void OnPushed()
    {
        base.OnPushed();
        m_carouselDragged = false;
        m_carouselReleased = false;
        // Requests the product list again if none has arrived yet; the availability check below
        // still runs on the current, possibly empty, store state.
        if (GameManager.Get.NoProductsReceived)
        {
            GameManager.Get.RequestProductList();
        }

        CheckStoreProductAvailabilty();

        if (!string.IsNullOrEmpty(GameManager.Get.StartingItem))
        {
            // Counts only visible groups, because the carousel holds one position per visible
            // group in sorted order.
            int nVisibleIndex = 0;
            for (int i = 0; i < m_storeGroupDescriptionList.Length; ++i)
            {
                if (m_storeGroupDescriptionList[i].m_bVisible)
                {
                    for (int j = 0; j < m_storeGroupDescriptionList[i].m_purchasableItemDescriptionList.Length; ++j)
                    {
                        // Lowercasing both ids makes the match case-insensitive. The break leaves
                        // only the item loop, so the group loop continues and a later visible
                        // group with a matching id would move the carousel again.
                        if (string.Compare(GameManager.Get.StartingItem.ToLower(), m_storeGroupDescriptionList[i].m_purchasableItemDescriptionList[j].m_sStoreId.ToLower()) == 0)
                        {
                            m_carousel.SetItem(nVisibleIndex);
                            break;
                        }
                    }
                    ++nVisibleIndex;
                           
                }
            }
            // Cleared so the requested item is selected only once and later pushes use the default
            // choice below.
            GameManager.Get.StartingItem = string.Empty;
        }
        else if ((GameManager.Get.LastPlayAPurchaseWasMade != 0) && (GameManager.Get.NumAppPlays < GameManager.Get.LastPlayAPurchaseWasMade + FrontEnd.Get.m_nPlaysBeforeAdsReturn))
        {
            // While fewer than m_nPlaysBeforeAdsReturn plays have passed since the play a purchase
            // was made in, the carousel opens at position 3; for example, with a purchase at play
            // 10 and 5 plays required, plays 10 to 14 open there.
            m_carousel.SetItem(3);
        }
        else
        {
            m_carousel.SetItem(1);
        }
        // Refreshes the video and daily reward descriptions each time the screen is shown, after
        // visibility has been updated, since both skip hidden groups.
        CheckIncentiveVideoDetails();
        CheckDailyNotificationRewardDetails();
    }

    public override void OnPopped()
    {
        base.OnPopped();
        m_carousel.Stop();
    }
        
    
	public override void GuiUpdate()
	{
        if (GUIManager.Get)
        {
            // Styles are looked up by name on first use once GUIManager is available; until a
            // lookup succeeds, DrawCarouselItem skips the labels that need that style.
            if (m_buyTextStyle == null)
            {
                m_buyTextStyle = GUIManager.Skin.FindStyle(m_buyButtonTextStyle);
            }
            if (m_buyLongTextStyle == null)
            {
                m_buyLongTextStyle = GUIManager.Skin.FindStyle(m_buyLongButtonTextStyle);
            }
            if (m_storeTextStyle == null)
            {
                m_storeTextStyle = GUIManager.Skin.FindStyle(m_storeButtonTextStyle);
            }
            if (m_descriptionTextStyle == null)
            {
                m_descriptionTextStyle = GUIManager.Skin.FindStyle(m_descriptionButtonTextStyle);
            }
        }

        // Input is processed before Update so the drag and release flags are current when the
        // items are drawn.
        m_carousel.UpdateInput(ref m_carouselDragged, ref m_carouselReleased);
		m_carousel.Update();
	}

    protected override bool DrawMainArea(Vector2 areaScreenOffset)
    {
        if (!base.DrawMainArea(areaScreenOffset))
        {
            return false;
        }

        // Draw carousel
        float[] points;
        m_carousel.CalculatePoints(0.5f, out points);
        // Points are treated as fractions of the screen width for item centres, so half an item
        // width is allowed past each edge; items that are partly off screen are still drawn.
        float carouselEdgeLookahead = m_carousel.m_itemWidth * 0.5f;
		
		int itemIndex = 0;
		if (m_bShowStoreUnavailableDialog)
		{
			// Stays open until the OK button is pressed, and DrawMainArea returns before the
			// carousel and dots are drawn.
			if (GUIManager.Get.GUIOkDialog(k_sStoreLanguageSheet, g_sStoreUnavailableDialog, true))
			{
				m_bShowStoreUnavailableDialog = false;
			}
			return true;
		}

        // Invisible groups are skipped, so the current point is given to the next visible
        // group instead.
        foreach (float p in points)
        {
            while (itemIndex < m_storeGroupDescriptionList.Length && !m_storeGroupDescriptionList[itemIndex].m_bVisible)
            {
                itemIndex++;
            }
            if (itemIndex >= m_storeGroupDescriptionList.Length)
            {
                break;
            }
            // With an item width of 0.6 the lookahead is 0.3, so a point of 0.5 draws the item
            // from 0.2 to 0.8 of the screen width and points outside -0.3 to 1.3 are skipped.
            if (((p > -carouselEdgeLookahead && p < 1 + carouselEdgeLookahead)))
            {
                if(m_storeGroupDescriptionList[itemIndex].m_bVisible)
                {
                    DrawCarouselItem(itemIndex, (p - carouselEdgeLookahead) * Screen.width,
                        m_fCarouselYPixels, m_carouselPanel.m_pixelRect.width, m_carouselPanel.m_pixelRect.height);
                }


            }
            // Advances to the next group for the next point whether or not this one was inside the
            // drawing range.
            itemIndex++;
        }
		
		// Draw carousel position dots
		m_carousel.DrawDots( m_carouselItemNonSelectIcon, m_carouselItemSelectIcon,
			((FrontEnd.Get.m_mainAreaRect.height + FrontEnd.Get.m_topBar.m_pixelRect.height)/Screen.height) - FrontEnd.Get.m_fDotsHeightFromBottomBar,
            FrontEnd.Get.m_fCarouselDotWidth,
            FrontEnd.Get.m_fCarouselDotSpace);

        return true;
    }


    /// <summary>
    /// Draws one group: the background texture fills the lower half, the store icon the upper half,
    /// and the buttons and description are placed inside a GUI group at the item's rectangle. The
    /// return value is the press state of the last item handled in the loop.
    /// </summary>
    bool DrawCarouselItem(int itemIdx, float x, float y, float width, float height)
    {
        bool itemPressed = false;


        // The incoming GUI colour is saved so it can be restored after each item's tinted text.
        Color colourTmp = GUI.color;


        Texture backgroundTex = m_carouselItemBackground;
        Rect rect = new Rect(x, y, width, height);
        height *= 0.5f;
        Rect rect2 = new Rect(x, y + height, width, height);
        GUI.DrawTexture(rect2, backgroundTex);

        Rect rect3 = new Rect(x, y, width, height);
        GUI.DrawTexture(rect3, m_storeGroupDescriptionList[itemIdx].m_storeIcon);

        GUI.BeginGroup(rect);
        for (int j = 0; j < m_storeGroupDescriptionList[itemIdx].m_purchasableItemDescriptionList.Length; ++j)
        {
            PurchaseStoreItemDescript itemDescriptor = m_storeGroupDescriptionList[itemIdx].m_purchasableItemDescriptionList[j];
            bool bItemAvailable = false;
            if (itemDescriptor.m_transactionType == StoreTransactionType.k_eStore)
            {
                bItemAvailable = GameManager.Get.IsPurchaseAvailable(itemDescriptor.m_sStoreId);
            }
            else if (itemDescriptor.m_transactionType == StoreTransactionType.k_eReward)
            {
                bItemAvailable = GameManager.Get.IsRewardAvailable(itemDescriptor.m_sRewardId);
            }
            else if (itemDescriptor.m_transactionType == StoreTransactionType.k_eVideo)
            {
                bItemAvailable = m_bIncentiveVideoAvailable;
            }

            // A replenishable group always shows the buy button; a non-replenishable one shows it
            // only while its store, reward or video source reports it as available.
            if (m_storeGroupDescriptionList[itemIdx].m_eProductType == StoreScreen.EProductType.Replenishable || bItemAvailable)
            {
                Rect buyButtonRect;
                itemPressed = GUIManager.Get.GUIHoldableButton(itemDescriptor.m_buyButton.m_pixelRect, Vector2.zero,
                    itemDescriptor.m_buyButton.m_pixelRect, itemDescriptor.m_buyButton.m_texture, true, out buyButtonRect, false, 1024f);


                // Presses count only when the carousel is not being dragged and no dialog is open.
                if (itemPressed && !m_carouselDragged && !m_bShowStoreUnavailableDialog)
                {
                    if (itemDescriptor.m_transactionType == StoreTransactionType.k_eStore)
                    {
                        // A product missing from the received store list opens the store
                        // unavailable dialog instead of starting a purchase.
                        if (GameManager.Get.IsProductInStore(itemDescriptor.m_sStoreId))
                        {
                            GameManager.Get.StartPurchaseStoreProduct(itemDescriptor.m_sStoreId);
                        }
                        else
                        {
                            m_bShowStoreUnavailableDialog = true;
                        }
                    }
                    else if (itemDescriptor.m_transactionType == StoreTransactionType.k_eReward)
                    {
                        if (m_storeGroupDescriptionList[itemIdx].m_bRequiresNetwork)
                        {
                            if (Web.InternetAvailable())
                            {
                                GameManager.Get.ProvideReward(itemDescriptor.m_sRewardId, itemDescriptor.m_sStoreId, itemDescriptor.m_nQuantity);
                            }
                            else
                            {
                                m_bShowStoreUnavailableDialog = true;
                            }
                        }
                        else
                        {
                            GameManager.Get.ProvideReward(itemDescriptor.m_sRewardId, itemDescriptor.m_sStoreId, itemDescriptor.m_nQuantity);
                        }

                    }
                    else if (itemDescriptor.m_transactionType == StoreTransactionType.k_eVideo)
                    {
                        // The video result is not handled here; a reward would arrive through
                        // ZalnoviaAds, and UpdateVideoDetails triggers a description refresh.
                        ZalnoviaSingleton<ZalnoviaAds>.Get.ShowVideoIncentive();
                    }
                }

                // Draw product text
                GUI.color = m_productColor;
                Rect productTextRect = new Rect(buyButtonRect.x + itemDescriptor.m_productTextOffset.x * buyButtonRect.width,
                    buyButtonRect.y + itemDescriptor.m_productTextOffset.y * buyButtonRect.height,
                    buyButtonRect.width, buyButtonRect.height);


                if (m_storeTextStyle != null)
                {
                    if (m_storeGroupDescriptionList[itemIdx].m_eProductType == StoreScreen.EProductType.Replenishable)
                    {
                        GUI.Label(productTextRect, itemDescriptor.m_nQuantity.ToString() + " " + itemDescriptor.m_sProductText, m_storeTextStyle);
                    }
                    else
                    {
                        GUI.Label(productTextRect, itemDescriptor.m_sProductText, m_storeTextStyle);
                    }
                }

                GUI.color = m_buyColor;
                Rect buyTextRect = new Rect(buyButtonRect.x + itemDescriptor.m_buyTextOffset.x * buyButtonRect.width,
                    buyButtonRect.y + itemDescriptor.m_buyTextOffset.y * buyButtonRect.height,
                    buyButtonRect.width, buyButtonRect.height);

                // The localised store price is preferred; the configured buy text is used when the
                // store returns no price.
                string sBuyCaption = GameManager.Get.GetStoreProductPriceFull(itemDescriptor.m_sStoreId);
                if (string.IsNullOrEmpty(sBuyCaption))
                {
                    sBuyCaption = itemDescriptor.m_sBuyText;
                }
                // Captions longer than five characters use the long-text style; a five-character
                // caption still uses the normal buy style.
                if (sBuyCaption.Length > 5)
                {
                    if (m_buyLongTextStyle != null)
                    {
                        GUI.Label(buyTextRect, sBuyCaption, m_buyLongTextStyle);
                    }
                }
                else
                {
                    if (m_buyTextStyle != null)
                    {
                        GUI.Label(buyTextRect, sBuyCaption, m_buyTextStyle);
                    }
                }

                GUI.color = colourTmp;

            }
            else
            {
                Rect boughtButtonRect;
                // Drawn with interaction off and its press result discarded, so an item that is
                // not available cannot be pressed.
                GUIManager.Get.GUIHoldableButton(itemDescriptor.m_boughtButton.m_pixelRect, Vector2.zero,
                    itemDescriptor.m_boughtButton.m_pixelRect, itemDescriptor.m_boughtButton.m_texture, false, out boughtButtonRect, false, 1024f);

                GUI.color = m_boughtColor;
                Rect productTextRect = new Rect(boughtButtonRect.x + itemDescriptor.m_boughtTextOffset.x * boughtButtonRect.width,
                    boughtButtonRect.y + itemDescriptor.m_boughtTextOffset.y * boughtButtonRect.height,
                    boughtButtonRect.width, boughtButtonRect.height);


                if (m_storeTextStyle != null)
                {
                    GUI.Label(productTextRect, itemDescriptor.m_sBoughtText, m_storeTextStyle);
                 }
                GUI.color = colourTmp;
               
            }
        }

        if (m_storeGroupDescriptionList[itemIdx].m_description != null)
        {
            if (m_descriptionTextStyle != null)
            {
                m_storeGroupDescriptionList[itemIdx].m_description.Draw(m_descriptionTextStyle, m_descriptionColor);
            }
        }

        GUI.EndGroup();

        return itemPressed;
    }

    /// <summary>
    /// Indexes the priority-sorted array. An out-of-range index falls back to the first group, so
    /// an empty list throws even on the fallback path.
    /// </summary>
    public StoreGroupDescript GetStoreGroupDescription(int storeGroupIndex)
    {
        if (storeGroupIndex < 0 || storeGroupIndex >= m_storeGroupDescriptionList.Length)
        {
            return m_storeGroupDescriptionList[0];
        }
        return m_storeGroupDescriptionList[storeGroupIndex];
    }

    void CheckStoreProductAvailabilty()
    {
        for (int i = 0; i < m_storeGroupDescriptionList.Length; ++i)
        {
            // The current flag becomes the default for the A/B test attribute
            // "<m_sName>.ClearedForSale"; any non-zero result clears the group for sale. Because
            // the result is written back, it becomes the default on the next call.
            int nDefaultValue = m_storeGroupDescriptionList[i].m_bClearedForSale ? 1 : 0;
            int nFinalValue = ZalnoviaAnalytics.GetABTestAttributeInt(m_storeGroupDescriptionList[i].m_sName + ".ClearedForSale", nDefaultValue, ZalnoviaAnalytics.EAnalyticsProvider.k_eAll);
            m_storeGroupDescriptionList[i].m_bClearedForSale = (nFinalValue == 0) ? false : true;
        }
        int nVisibleCount = 0;
        for (int i = 0; i < m_storeGroupDescriptionList.Length; ++i)
        {
            bool bAvailable = false;
            // Until products are received every group counts as unavailable, so groups with
            // m_bShowIfStoreUnavailable false stay hidden.
            if (!GameManager.Get.NoProductsReceived)
            {
                foreach (PurchaseStoreItemDescript pItem in m_storeGroupDescriptionList[i].m_purchasableItemDescriptionList)
                {
                    if (GameManager.Get.IsProductInStore(pItem.m_sStoreId))
                    {
                        bAvailable = true;
                        break;
                    }
                }
            }
            // Hidden if not cleared for sale, or if none of its items is in the store and it is
            // not marked to show anyway.
            if (!m_storeGroupDescriptionList[i].m_bClearedForSale || (!bAvailable && !m_storeGroupDescriptionList[i].m_bShowIfStoreUnavailable))
            {
                m_storeGroupDescriptionList[i].m_bVisible = false;
            }
            else
            {
                m_storeGroupDescriptionList[i].m_bVisible = true;
                ++nVisibleCount;
            }
        }
        // The carousel holds one position per visible group, which DrawMainArea and the start-item
        // lookup rely on.
        m_carousel.m_numItems = nVisibleCount;
    }
    
    /// <summary>
    /// Runs from OnPushed and from ZalnoviaAds.UpdateVideoDetails; when no video is available both
    /// values become empty, so the description placeholders are filled with empty text.
    /// </summary>
    void CheckIncentiveVideoDetails()
    {
        m_bIncentiveVideoAvailable = ZalnoviaSingleton<ZalnoviaAds>.Get.IsVideoIncentiveAvailable();
        if (m_bIncentiveVideoAvailable)
        {
            m_sIncentiveVideoName = ZalnoviaSingleton<ZalnoviaAds>.Get.VideoIncentiveName();
            m_sIncentiveVideoAmount = ZalnoviaSingleton<ZalnoviaAds>.Get.VideoIncentiveAmount().ToString();
        }
        else
        {
            m_sIncentiveVideoName = string.Empty;
            m_sIncentiveVideoAmount = string.Empty;
        }
        
        for (int i = 0; i < m_storeGroupDescriptionList.Length; ++i)
        {
            if (m_storeGroupDescriptionList[i].m_bVisible)
            {
                for (int j = 0; j < m_storeGroupDescriptionList[i].m_purchasableItemDescriptionList.Length; ++j)
                {
                    if (m_storeGroupDescriptionList[i].m_purchasableItemDescriptionList[j].m_transactionType ==  StoreTransactionType.k_eVideo)
                    {
                        // {0} receives the amount and {1} the name. The original text is kept,
                        // so later calls can fill its placeholders again.
                        if (m_storeGroupDescriptionList[i].m_sVideoDescriptionFormat == null)
                        {
                            // Assumes every group with a video item has a description.
                            m_storeGroupDescriptionList[i].m_sVideoDescriptionFormat = m_storeGroupDescriptionList[i].m_description.m_sText;
                        }
                        m_storeGroupDescriptionList[i].m_description.m_sText = string.Format(m_storeGroupDescriptionList[i].m_sVideoDescriptionFormat, m_sIncentiveVideoAmount, m_sIncentiveVideoName);
                    }
                    
                    
                }
            }
        }
    }

    void CheckDailyNotificationRewardDetails()
    {
        // Substitutes the daily reward text once per group: only visible groups with a k_eReward
        // item whose reward id is exactly "Reward" are changed, and m_bDescriptionParsed stops the
        // substitution from running on text that was already substituted.
        if (GameManager.Get.HasNotificationAndDailyReward())
        {
            for (int i = 0; i < m_storeGroupDescriptionList.Length; ++i)
            {
                if (m_storeGroupDescriptionList[i].m_bVisible)
                {
                    for (int j = 0; j < m_storeGroupDescriptionList[i].m_purchasableItemDescriptionList.Length; ++j)
                    {
                        if (m_storeGroupDescriptionList[i].m_purchasableItemDescriptionList[j].m_transactionType == StoreTransactionType.k_eReward && string.Compare(m_storeGroupDescriptionList[i].m_purchasableItemDescriptionList[j].m_sRewardId, "Reward") == 0 &&
                            !m_storeGroupDescriptionList[i].m_bDescriptionParsed)
                        {
                            // The description text is passed through GameManager's formatter and
                            // the formatted result is stored in its place, so the text that was
                            // there before is kept nowhere.
                            m_storeGroupDescriptionList[i].m_description.m_sText = GameManager.Get.RewardNotificationFormatString(m_storeGroupDescriptionList[i].m_description.m_sText);
                            m_storeGroupDescriptionList[i].m_bDescriptionParsed = true;
                        }
                    }
                }
            }
        }
    }
}
