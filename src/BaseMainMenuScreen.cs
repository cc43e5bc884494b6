/*
 * Abstract base for front-end menu screens, drawn each call with Unity's immediate-mode GUI.
 * GuiDraw fetches its skin styles lazily and draws the backdrop. When no modal panel is up, it
 * also draws a sliding top bar, the derived screen's main area and a bottom button bar;
 * DrawForeground then runs whichever modal panel is active. The panels (recommended vehicle,
 * rental vehicle, reward, donut interstitial, locked reaction) are boolean flags set by OnPushed
 * or by the protected Check and Launch helpers that derived screens call, and while any flag is
 * set the bars are hidden and Escape does not pop the screen. CurrentController must be assigned
 * before drawing, since all navigation goes through it.
 */
using UnityEngine;

public abstract class BaseMainMenuScreen : GuiScreen
{
	const int k_nMaxSuperCopProducts = 3;
	const string k_sSuperCopBuy = "{0}x Super Cop";
	/// <summary>
	/// Profile key read and written through EncryptedPlayerPrefs in
	/// DrawRecommendedRentalVehiclePanel. The default value means the cruiser take-to-store button
	/// may still be offered. The complete value is stored once that button has navigated to the
	/// garage, and after that the normal swap and keep buttons return.
	/// </summary>
	const string k_sCruiserToGarageOnRecommendProfileKey = "CruiserToGarageOnRecommend";
	const int k_nCruiserToGarageOnRecommendDefaultValue = 0;
	const int k_nCruiserToGarageOnRecommendCompleteValue = 1;

	/// <summary>
	/// When set, an available unlock-all-vehicles offer stops GuiDraw from retracting the top bar
	/// for that call; m_bUnlockAllButton does the same for the unlock-all offer.
	/// </summary>
	public bool m_bUnlockVehiclesButton;
	public bool m_bUnlockAllButton;

	/// <summary>
	/// Styles are looked up lazily in GuiDraw and stay null until GUIManager exists; several draw
	/// methods return early while the styles they need are still null.
	/// </summary>
	private GUIStyle	m_pointsStyle;
	private GUIStyle	m_rankStyle;
	private GUIStyle	m_headingStyle;
	private GUIStyle 	m_bodyStyle;
	private GUIStyle	m_recommendedCarTextStyle;
	private GUIStyle	m_yesStyle;
	private GUIStyle	m_noStyle;

	private GUIStyle	m_lockedReactionPanelHeadingStyle;
	private GUIStyle	m_lockedReactionPanelBodyStyle;

	private GUIStyle	m_interstitialPanelHeadingStyle;
	private GUIStyle	m_interstitialPanelBodyStyle;
	private GUIStyle	m_interstitialPanelFineStyle;

	public string 		m_screenTitle = string.Empty;
	private IGuiScreenController m_currentController;
	private GarageScreen		m_garageScreen;

	/// <summary>
	/// Modal panel flags. DrawForeground serves them in priority order: recommended, rental,
	/// reward, then donut or locked reaction. Any one set hides the bars and main area and blocks
	/// the Escape pop.
	/// </summary>
	private bool				m_bIsDonutInterstitialPanelActive;
	private bool				m_bIsRecommendedVechiclePanelActive;
	private bool				m_bIsRentalVechiclePanelActive;
	private bool				m_bIsLockedReactionPanelActive;
	private bool				m_bIsRewardPanelActive;

	protected bool  			m_bDrawTopBar = true;
	/// <summary>
	/// Escape is two-step: key-down sets this flag, and the pop happens on the first later call
	/// where GetKeyDown is false, so one press yields one PopScreen.
	/// </summary>
	private bool				m_bEscapeButtonPressed = false;
	protected bool				m_bShowSkipButton = false;

	/// <summary>
	/// A value of -1 means none. m_nLevelInSelection holds the level to load once a vehicle panel
	/// closes, and m_nLockedReationPanelIndex indexes FrontEnd.Get.m_lockedPanels.
	/// </summary>
	private int	m_nRecommendedVehicleId 	= -1;
	private int	m_nLevelInSelection			= -1;
	private int m_nLockedReationPanelIndex  = -1;
	private int m_nLockedReactionAmountNeeded = -1;

	private GarageScreen.CarDescript m_recommendedVehicle;
	/// <summary>
	/// Set when the rental panel is confirmed and consumed on the next DrawForeground call. If that
	/// confirm started a purchase, the early return for IsWaitingForPurchase holds the rental and
	/// level load back until the purchase finishes.
	/// </summary>
	private bool		m_bRent;

	/// <summary>
	/// Static, so every menu screen shares one slide position and the bar does not jump when
	/// switching screens; 0 is fully shown, 1 is one full screen width off to the left.
	/// </summary>
	private static float   m_fTopBarOffset = 0.0f;

	//--------------------------------------------------------------------------------------------------

	private void OnDestroy()
	{
		m_garageScreen = null;
		m_currentController = null;
	}

	//--------------------------------------------------------------------------------------------------
	// Hack for buying from Garage
	public override void OnPushed()
	{
		// A pending jump to the store takes over the whole push. The flag is cleared first so the
		// redirect happens once, and the garage lookup, panel checks and ad logic are skipped for
		// this push.
		if((FrontEnd.Get.m_cartScreenButton != null) && GameManager.Get.JumpToStore)
		{
			GameManager.Get.JumpToStore = false;

			m_currentController.ChangeScreen(FrontEnd.Get.m_cartScreenButton.m_destinationScreen);
		}
		else
		{
			// The garage screen is needed later for car descriptions in DrawButtonBar,
			// CheckForRecommendedCar and CheckOnRentalCar; a failed lookup is only logged.
			m_garageScreen = UnityEngine.Object.FindObjectOfType(typeof(GarageScreen)) as GarageScreen;
			if(m_garageScreen == null)
			{
				Debug.LogError("Unable to find garage screen in scene");
			}

			// The reward panel opens only if a notification with a daily reward exists and the
			// game still wants the panel drawn; DrawForeground clears DrawRewardPanel when it
			// closes.
			m_bIsRewardPanelActive = GameManager.Get.HasNotificationAndDailyReward() && GameManager.Get.DrawRewardPanel;

			// For integers, "> shownAt - 1" is ">= shownAt". With m_nDonutInterstitualShownAt = 5,
			// the panel opens once five levels are done, until ShownDonutInterstitial is set.
			if(GameManager.Get.GetNumLevelsDonutsCompleted() > FrontEnd.Get.m_nDonutInterstitualShownAt - 1 && !GameManager.Get.ShownDonutInterstitial)
			{
				m_bIsDonutInterstitialPanelActive = true;
			}

			// The reminder sets the same flag; DrawDonutInterstitial picks reminder text because
			// ShownDonutInterstitial is already true by then.
			if(GameManager.Get.GetNumLevelsDonutsCompleted() > FrontEnd.Get.m_nDonutInterstitualReminderShownAt - 1 && !GameManager.Get.ShownDonutInterstitialReminder)
			{
				m_bIsDonutInterstitialPanelActive = true;
			}

			// The between-levels ad runs at most once until AdPostLevelShown is cleared. It needs
			// enough app starts or plays, all tutorials done, a cached ad and a played level.
			if(!GameManager.Get.AdPostLevelShown)
			{
				if(GameManager.Get.NumAppStarts > FrontEnd.Get.m_nPlaysBeforeAds || GameManager.Get.NumAppPlays > FrontEnd.Get.m_nPlaysBeforeAds)
				{
					if(GameManager.Get.AllTutorialsCompleted() && ZalnoviaAds.Get.IsAdCached() && GameManager.Get.LevelPlayed)
					{
						// After a purchase, ads return only once enough sessions or plays have
						// passed. With m_nPlaysBeforeAdsReturn = 3 and a purchase in session 10,
						// they resume at session 13.
						if(GameManager.Get.NumPurchases == 0 || GameManager.Get.NumAppStarts >= GameManager.Get.LastSessionAPurchaseWasMade + FrontEnd.Get.m_nPlaysBeforeAdsReturn
						   || GameManager.Get.NumAppPlays >= GameManager.Get.LastPlayAPurchaseWasMade + FrontEnd.Get.m_nPlaysBeforeAdsReturn)
						{
							Debug.Log("Show Ad Between Levels");
							ZalnoviaAds.Get.ShowAd();
							GameManager.Get.AdInterstitialShown = true;
							GameManager.Get.AdPostLevelShown = true;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Repeats the garage screen lookup from OnPushed without the panel and ad checks.
	/// </summary>
	private void InitialiseBottomBar()
	{
		m_garageScreen = UnityEngine.Object.FindObjectOfType(typeof(GarageScreen)) as GarageScreen;
		if(m_garageScreen == null)
		{
			Debug.LogError("Unable to find garage screen in scene");
		}
	}
	
	//--------------------------------------------------------------------------------------------------

	public override void GuiDraw()
	{
		// Each style is fetched once, and only while GUIManager exists; a lookup that finds
		// nothing leaves the field null and is retried on the next call.
		if(GUIManager.Get)
		{
			if(m_pointsStyle == null)
			{
				m_pointsStyle = GUIManager.Skin.FindStyle("TopBarMain");
			}

			if(m_rankStyle == null)
			{
				m_rankStyle = GUIManager.Skin.FindStyle("TopBarFine");
			}

			if(m_headingStyle == null)
			{
				m_headingStyle = GUIManager.Skin.FindStyle("Heading");
			}

			if(m_bodyStyle == null)
			{
				m_bodyStyle = GUIManager.Skin.FindStyle("Body");
			}

			if(m_yesStyle == null)
			{
				m_yesStyle = GUIManager.Skin.FindStyle(FrontEnd.Get.m_sSwapTextStyle);
			}

			if(m_noStyle == null)
			{
				m_noStyle = GUIManager.Skin.FindStyle(FrontEnd.Get.m_sKeepTextStyle);
			}

			if(m_lockedReactionPanelHeadingStyle == null)
			{
				m_lockedReactionPanelHeadingStyle = GUIManager.Skin.FindStyle(FrontEnd.Get.m_sLockedReactionPanelHeadingStyleName);
			}
			
			if(m_lockedReactionPanelBodyStyle == null)
			{
				m_lockedReactionPanelBodyStyle = GUIManager.Skin.FindStyle(FrontEnd.Get.m_sLockedReactionPanelBodyStyleName);
			}

			if(m_interstitialPanelHeadingStyle == null)
			{
				m_interstitialPanelHeadingStyle = GUIManager.Skin.FindStyle(FrontEnd.Get.m_sInterstitialPanelHeadingStyleName);
			}

			if(m_interstitialPanelBodyStyle == null)
			{
				m_interstitialPanelBodyStyle = GUIManager.Skin.FindStyle(FrontEnd.Get.m_sInterstitialPanelBodyStyleName);
			}

			if(m_interstitialPanelFineStyle == null)
			{
				m_interstitialPanelFineStyle = GUIManager.Skin.FindStyle(FrontEnd.Get.m_sInterstitialPanelFineStyleName);
			}

			if(m_recommendedCarTextStyle == null)
			{
				// Uses the same "Body" skin entry as m_bodyStyle, but in its own field.
				m_recommendedCarTextStyle = GUIManager.Skin.FindStyle("Body");
			}
		}

		DrawBackground();

		// Normal screen content is drawn only when no level load is pending and no modal panel is
		// open.
		if(GameManager.Get.NextLevelRequested == null && !m_bIsDonutInterstitialPanelActive && !m_bIsRewardPanelActive && !m_bIsRentalVechiclePanelActive && !m_bIsRecommendedVechiclePanelActive && !m_bIsLockedReactionPanelActive)
		{
			// Unless a Super Cop, unlock-vehicles or unlock-all offer is shown, the bar is nudged
			// left for this draw. With m_fTopBarRetractX = 0.1 on a 1920-pixel screen, that is 192
			// pixels.
			if(!GameManager.Get.IsSupercopAvailable)
			{
				if(!(m_bUnlockVehiclesButton && GameManager.Get.IsUnlockAllVehiclesAvailable))
				{
					if(!(m_bUnlockAllButton && GameManager.Get.IsUnlockAllAvailable))
					{
						FrontEnd.Get.m_topBar.m_pixelRect.x -= (FrontEnd.Get.m_fTopBarRetractX * Screen.width);
					}
				}
			}

			// Each call moves the offset one step toward 0 (shown) or 1 (hidden) and clamps it.
			// With a step of 0.1, hiding from 0 reaches 1 after ten calls, giving x =
			// -Screen.width.
			m_fTopBarOffset += (m_bDrawTopBar) ? -FrontEnd.Get.m_fTopBarOffset : FrontEnd.Get.m_fTopBarOffset;
			m_fTopBarOffset = Mathf.Clamp01(m_fTopBarOffset);

			float fX = -m_fTopBarOffset * Screen.width;

			// The bar graphic is drawn with the rect as it stands, including any retraction. x is
			// then overwritten with the slide position, which the title group below uses and which
			// the next call starts from.
			FrontEnd.Get.m_topBar.Draw();

			FrontEnd.Get.m_topBar.m_pixelRect.x = fX;

			FrontEnd.Get.m_bottomBar.Draw();
			
			// The title bar draws inside a group on the top bar's rect, so its coordinates are
			// relative to the bar and it slides with it.
			GUI.BeginGroup(FrontEnd.Get.m_topBar.m_pixelRect);
				DrawTitleBar(new Vector2(0.0f, 0.0f)); // do top togglable
			GUI.EndGroup();

			// The main area group uses the full-height rect when the derived screen turns the top
			// bar off.
			if(m_bDrawTopBar)
				GUI.BeginGroup(FrontEnd.Get.m_mainAreaRect);
			else
				GUI.BeginGroup(FrontEnd.Get.m_mainAreaNoTopBarRect);
			
			DrawMainArea(new Vector2(0.0f, 0.0f));
			GUI.EndGroup();

			DrawButtonBar (new Vector2(0.0f, 0.0f));
		}

		// Runs on every call, even when normal content was skipped, because it is what draws the
		// active panel.
		bool bScreenDone = DrawForeground();

		// Escape pops the screen only when no panel is open and the foreground did not just finish
		// a panel, so closing a panel with Escape does not also leave the screen.
		if(!bScreenDone && !m_bIsRecommendedVechiclePanelActive && !m_bIsRentalVechiclePanelActive && !m_bIsRewardPanelActive && !m_bIsDonutInterstitialPanelActive && !m_bIsLockedReactionPanelActive)
		{
			if(Input.GetKeyDown(KeyCode.Escape))
			{
				m_bEscapeButtonPressed = true;
			}
			else if(m_bEscapeButtonPressed)
			{
				m_bEscapeButtonPressed = false;

				m_currentController.PopScreen();
			}
		}

		// The Menu key opens options even while a panel is open.
		if(Input.GetKeyDown(KeyCode.Menu))
		{
			m_currentController.ChangeScreen(FrontEnd.Get.m_optionsButton.m_destinationScreen);
		}
	}

	//--------------------------------------------------------------------------------------------------

	protected virtual void DrawBackground()
	{
		// Draws the frame at the index FrontEnd holds; nothing is drawn if no frames are set.
		if(FrontEnd.Get.m_animationFrames.Length > 0)
		{
			GUI.DrawTexture(FrontEnd.Get.m_backdropRect, FrontEnd.Get.m_animationFrames[FrontEnd.Get.m_currentAnimationFrame]);
		}
	}

	//--------------------------------------------------------------------------------------------------

	protected virtual bool DrawForeground()
	{
		// Returns true when a panel finished this call and started navigation or a level load,
		// which makes GuiDraw skip its Escape handling. While a purchase is pending, no panel is
		// drawn.
		bool bRetVal = false;

		if(GameManager.Get.IsWaitingForPurchase)
		{
			return false;
		}

		// This is the deferred rental confirm from the previous call. It uses the rental, loads
		// the level chosen when the panel opened, and resets the selection.
		if(m_bRent)
		{
			m_bIsRentalVechiclePanelActive = false;
			m_recommendedVehicle = null;

			GameManager.Get.UseRentalVehicle();

			GameManager.Get.LoadLevel(m_nLevelInSelection);
			m_nLevelInSelection = -1;

			m_bRent = false;
		}

		if(m_bIsRecommendedVechiclePanelActive)
		{
			// The recommended panel returns true for swap or keep. A swap has already changed
			// CurrentVehicle inside the panel, so either way the chosen level loads with the
			// resulting vehicle.
			if(DrawRecommendedRentalVehiclePanel(true))
			{
				m_bIsRecommendedVechiclePanelActive = false;
				m_recommendedVehicle = null;

				GameManager.Get.LoadLevel(m_nLevelInSelection);
				m_nLevelInSelection = -1;

				bRetVal = true;
			}
		}
		else if(m_bIsRentalVechiclePanelActive)
		{
			// For the rental panel, a swap press starts a store purchase; the rental itself is
			// applied through m_bRent on a later call.
			if(DrawRecommendedRentalVehiclePanel(false))
			{
				m_bRent = true;

				bRetVal = true;
			}
		}
		else if(m_bIsRewardPanelActive)
		{
			// Closing the reward panel sends the player to the store with the "Reward" item
			// preselected.
			if(DrawRewardInterstitial())
			{
				GameManager.Get.DrawRewardPanel = false;
				m_bIsRewardPanelActive = false;
				GameManager.Get.StartingItem = "Reward";
				m_currentController.ChangeScreen(FrontEnd.Get.m_cartScreenButton.m_destinationScreen);

				GameManager.Get.LogStoreVisit();

				return true;
			}
		}
		else
		{
			// The donut and locked panels run only when no level load is pending.
			if(GameManager.Get.NextLevelRequested == null && m_bIsDonutInterstitialPanelActive)
			{
				if(DrawDonutInterstitial())
				{
					m_bIsDonutInterstitialPanelActive = false;
					
		            return true;
				}
			}
			else if(GameManager.Get.NextLevelRequested == null && m_bIsLockedReactionPanelActive)
			{
				if(DrawLockedReactionPanel())
				{
					m_nLockedReactionAmountNeeded = -1;
					m_nLockedReationPanelIndex = -1;
					m_bIsLockedReactionPanelActive = false;

					return true;
				}
			}
		}

		return bRetVal;
	}

	//--------------------------------------------------------------------------------------------------
	
	protected virtual bool DrawTitleBar(Vector2 areaScreenOffset)
	{
		// The title bar is hidden while any panel is open; false tells callers nothing was drawn.
		if(m_bIsDonutInterstitialPanelActive || m_bIsRewardPanelActive || m_bIsRecommendedVechiclePanelActive || m_bIsLockedReactionPanelActive || m_bIsRentalVechiclePanelActive)
		{
			return false;
		}
	
		if(m_pointsStyle == null || m_rankStyle == null)
		{
			return false;
		}

		// RATING - START
		// NEW RATING 
		FrontEnd.Get.m_topBarBackBox.Draw();
		FrontEnd.Get.m_topBarBackEnd.Draw();
		
		FrontEnd.Get.m_ratingStar.Draw();

		// Points are shown halved with integer division: 15 current and 40 max display as "7/20".
		string sRatingDisplay = (GameManager.Get.CurrentPoints/2).ToString() + "/" + (GameManager.Get.MaxPoints/2).ToString();

		// save anchor
		TextAnchor origAnchor = m_pointsStyle.alignment;
		
		// set left to fix overlap
		m_pointsStyle.alignment = TextAnchor.UpperLeft;

		GUI.Label(FrontEnd.Get.m_ratingText.m_pixelRect, sRatingDisplay, m_pointsStyle);

		// revert back to orig to fix uber outline
		m_pointsStyle.alignment = origAnchor;
		// RATING - END

		// RANK - START
		int nRankIndex = GameManager.Get.GetCurrentRankIndex();

		// BADGES
		Texture rankBadgeTexture = FrontEnd.Get.m_rankList[nRankIndex].m_icon;
		FrontEnd.Get.m_rankBadge.m_texture = rankBadgeTexture;

		FrontEnd.Get.m_rankBadge.Draw();
		// END - BADGES.
		
		// RANK TEXT
		string sRankText = GameManager.Get.GetCurrentRankName();
		// save anchor
		TextAnchor origRankAnchor = m_rankStyle.alignment;
		
		// set left to fix overlap
		m_rankStyle.alignment = TextAnchor.UpperLeft;

		GUI.Label(FrontEnd.Get.m_rankText.m_pixelRect, sRankText, m_rankStyle);
		// revert back to orig to fix uber outline
		m_rankStyle.alignment = origRankAnchor;
		// RANK - END

		if(GameManager.Get.IsSupercopAvailable)
		{
			// The Super Cop button shows the owned quantity; pressing it opens the store with the
			// single pack preselected. It is skipped if the consumable list or type index is
			// missing.
			GameManager.ConsumableDef[] eConsumables = GameManager.Get.GetConsumableList();

			int nConsumableType = GameManager.Get.GetConsumableTypeIndex(GameManager.EConsumableType.k_eSuperCop);

			if(eConsumables != null && nConsumableType >= 0)
			{
				GameManager.ConsumableDef eConsumable = eConsumables[nConsumableType];

				if(FrontEnd.Get.m_superCopPushButton.Draw(false, true, eConsumable.m_nQuantity))
				{
					GameManager.Get.StartingItem = "HeatSuperCop_pack1";
					m_currentController.ChangeScreen(FrontEnd.Get.m_cartScreenButton.m_destinationScreen);

					GameManager.Get.LogStoreVisit();
				}
			}
		}

		// Same pattern as Super Cop, for the InstaRam consumable and its pack.
		if(GameManager.Get.IsInstaRamAvailable)
		{
			GameManager.ConsumableDef[] eConsumables = GameManager.Get.GetConsumableList();
			
			int nConsumableType = GameManager.Get.GetConsumableTypeIndex(GameManager.EConsumableType.k_eInstaRam);
			
			if(eConsumables != null && nConsumableType >= 0)
			{
				GameManager.ConsumableDef eConsumable = eConsumables[nConsumableType];
				
				if(FrontEnd.Get.m_instaRamButton.Draw(false, true, eConsumable.m_nQuantity))
				{
					GameManager.Get.StartingItem = "HeatInstaRam_Pack1";
					m_currentController.ChangeScreen(FrontEnd.Get.m_cartScreenButton.m_destinationScreen);

					GameManager.Get.LogStoreVisit();
				}
			}
		
		}

		// Shown only when a derived screen enables m_bShowSkipButton and a bonus mission is
		// unlocked; the press goes to the virtual Skip.
		if(m_bShowSkipButton && GameManager.Get.IsABonusMissionUnlocked)
		{
			if(FrontEnd.Get.m_skipToBonusButton.Draw(true))
			{
				Skip();
			}
		}
		
		return true;
	}

	//--------------------------------------------------------------------------------------------------

	protected virtual bool DrawButtonBar(Vector2 areaScreenOffset)
	{
		// Hidden while any panel is open, like the title bar.
		if(m_bIsDonutInterstitialPanelActive || m_bIsRewardPanelActive || m_bIsRecommendedVechiclePanelActive || m_bIsLockedReactionPanelActive || m_bIsRentalVechiclePanelActive)
		{
			return false;
		}

		FrontEnd.Get.m_bottomBarBackBox.Draw();
		FrontEnd.Get.m_bottomBarBackEnd.Draw();

		if(FrontEnd.Get.m_garageScreenButton != null)
		{
			// A button is drawn active when the controller's current screen is of the type it
			// leads to.
			bool bButtonActive = m_currentController != null && m_currentController.CurrentScreen is GarageScreen;

			// Relies on m_garageScreen found in OnPushed. The skin icon is used only when
			// CurrentSkin indexes m_garageIconSkins: with two skins, CurrentSkin 2 falls back to
			// the base icon.
			GarageScreen.CarDescript eDescript = m_garageScreen.GetCarDescription(GameManager.Get.CurrentVehicle);

			if(GameManager.Get.CurrentSkin >= 0 && eDescript.m_garageIconSkins.Length > GameManager.Get.CurrentSkin)
			{
				FrontEnd.Get.m_garageScreenButton.m_previewImage.m_texture = eDescript.m_garageIconSkins[GameManager.Get.CurrentSkin];
			}
			else
			{
				FrontEnd.Get.m_garageScreenButton.m_previewImage.m_texture = eDescript.m_garageIcon;
			}

			// The garage button's count shows the remaining rental length.
			FrontEnd.Get.m_garageScreenButton.m_nCount = GameManager.Get.GetRentalLength();

			bool bResult = FrontEnd.Get.m_garageScreenButton.DrawButton(bButtonActive, false);
			
			// Navigation needs both a controller and a destination; a press without them does
			// nothing.
			if(bResult && m_currentController != null && FrontEnd.Get.m_garageScreenButton.m_destinationScreen != null)
			{
				m_currentController.ChangeScreen(FrontEnd.Get.m_garageScreenButton.m_destinationScreen);
			}
		}

		if(FrontEnd.Get.m_optionsButton != null)
		{
			bool bButtonActive = m_currentController != null && m_currentController.CurrentScreen is OptionsMenuScreen;
			
			bool bResult = FrontEnd.Get.m_optionsButton.DrawButton(bButtonActive, false);
			
			if(bResult && m_currentController != null && FrontEnd.Get.m_optionsButton.m_destinationScreen != null)
			{
				m_currentController.ChangeScreen(FrontEnd.Get.m_optionsButton.m_destinationScreen);
			}
		}

		if(FrontEnd.Get.m_missionScreenButton != null)
		{
			bool bButtonActive = m_currentController != null && m_currentController.CurrentScreen is MainMenuScreen;

			bool bResult = FrontEnd.Get.m_missionScreenButton.DrawButton(bButtonActive, true);
			
			if(bResult && m_currentController != null && FrontEnd.Get.m_missionScreenButton.m_destinationScreen != null)
			{
				m_currentController.ChangeScreen(FrontEnd.Get.m_missionScreenButton.m_destinationScreen);
			}
		}

		if(FrontEnd.Get.m_cartScreenButton != null)
		{
			bool bButtonActive = m_currentController != null && m_currentController.CurrentScreen is StoreScreen;
			
			bool bResult = FrontEnd.Get.m_cartScreenButton.DrawButton(bButtonActive, false);
			
			if(bResult && m_currentController != null && FrontEnd.Get.m_cartScreenButton.m_destinationScreen != null)
			{
				m_currentController.ChangeScreen(FrontEnd.Get.m_cartScreenButton.m_destinationScreen);
			}
		}

		return true;
	}

	//--------------------------------------------------------------------------------------------------

	protected virtual bool DrawMainArea(Vector2 areaOffset)
	{
		// Like the bars, the main area is blank while a panel is open.
		if(m_bIsDonutInterstitialPanelActive || m_bIsRewardPanelActive || m_bIsRecommendedVechiclePanelActive || m_bIsLockedReactionPanelActive || m_bIsRentalVechiclePanelActive)
		{
			return false;
		}

		if(GameManager.Get.IsWaitingForPurchase)
		{
			// realtimeSinceStartup * 3 mod 3 cycles through 0 to 3 each second, so the dots change
			// every third of a second: at t = 1.5, 4.5 mod 3 = 1.5 gives "..".
			float fSecs = (float)(Time.realtimeSinceStartup * 3) % 3;
			int nSecs = (int)fSecs;
			
			GUIManager.Get.GUIMessageDialog(GUIManager.g_sWaitingForPurchaseMsg, (nSecs == 0) ? "." : ((nSecs == 1) ? ".." : "..."));
			// Returns false while the purchase dialog is up, so a caller can skip its own main
			// content.
			return false;
		}

		return true;
	}

	//--------------------------------------------------------------------------------------------------
	
	public override IGuiScreenController CurrentController
	{
		// Set by the owning controller; every screen change, pop and the Escape handling go
		// through it.
		set
		{
			m_currentController = value;
		}
		get
		{
			return m_currentController;
		}
	}

	//--------------------------------------------------------------------------------------------------

	private bool DrawLockedReactionPanel()
	{
		// Returns true when Escape is released or the back button is pressed. GuiDraw's own Escape
		// handling is blocked while this panel is open.
		bool bRetVal = false;
		
		if(m_bodyStyle == null)
		{
			return false;
		}
		
		if(FrontEnd.Get.m_lockedReactionPanel != null)
		{
			FrontEnd.Get.m_lockedReactionPanel.Draw();
		}

		Rect recAbsolutePosition;
		// The back button is evaluated before the texts are drawn, so the texts appear over it.
		bRetVal = Input.GetKeyUp(KeyCode.Escape) || GUIManager.Get.GUIHoldableButton(FrontEnd.Get.m_lockedReactionBackButton.m_pixelRect, Vector2.zero, FrontEnd.Get.m_lockedReactionBackButton.m_pixelRect, FrontEnd.Get.m_lockedReactionBackButton.m_texture, true, out recAbsolutePosition);

		// save aligns
		TextAnchor titleAlign = m_lockedReactionPanelHeadingStyle.alignment;
		TextAnchor bodyAlign = m_lockedReactionPanelBodyStyle.alignment;
		m_lockedReactionPanelHeadingStyle.alignment = TextAnchor.UpperCenter;
		m_lockedReactionPanelBodyStyle.alignment = TextAnchor.UpperCenter;

		// If the panel has icons, every text gets its icon words and images. Text 0 uses the
		// heading style, text 1 the body style plus the amount needed (for example 500), and later
		// texts the body style without it.
		if(FrontEnd.Get.m_lockedPanels[m_nLockedReationPanelIndex].m_icons.Length > 0)
		{
			string[] icons = FrontEnd.Get.m_lockedPanels[m_nLockedReationPanelIndex].m_iconWords;
			GUIManager.GUIImage[] images = FrontEnd.Get.m_lockedPanels[m_nLockedReationPanelIndex].m_icons;

			for(int i=0; i<FrontEnd.Get.m_lockedPanels[m_nLockedReationPanelIndex].m_texts.Length; i++)
			{
				if(i == 0)
				{
					FrontEnd.Get.m_lockedPanels[m_nLockedReationPanelIndex].m_texts[i].Draw(m_lockedReactionPanelHeadingStyle, Color.white, icons, images, false, false);
				}
				else if(i == 1)
				{
					FrontEnd.Get.m_lockedPanels[m_nLockedReationPanelIndex].m_texts[i].Draw(m_lockedReactionPanelBodyStyle, Color.white, icons, images, false, false, m_nLockedReactionAmountNeeded);
				}
				else
				{
					FrontEnd.Get.m_lockedPanels[m_nLockedReationPanelIndex].m_texts[i].Draw(m_lockedReactionPanelBodyStyle, Color.white, icons, images, false, false);
				}
			}
		}
		else
		{
			for(int i=0; i<FrontEnd.Get.m_lockedPanels[m_nLockedReationPanelIndex].m_texts.Length; i++)
			{
				if(i == 0)
				{
					FrontEnd.Get.m_lockedPanels[m_nLockedReationPanelIndex].m_texts[i].Draw(m_lockedReactionPanelHeadingStyle, Color.white);
				}
				else if(i == 1)
				{
					FrontEnd.Get.m_lockedPanels[m_nLockedReationPanelIndex].m_texts[i].Draw(m_lockedReactionPanelBodyStyle, Color.white, m_nLockedReactionAmountNeeded);
				}
				else
				{
					FrontEnd.Get.m_lockedPanels[m_nLockedReationPanelIndex].m_texts[i].Draw(m_lockedReactionPanelBodyStyle, Color.white);
				}
			}
		}

		// revert to orig aligns
		m_lockedReactionPanelHeadingStyle.alignment = titleAlign;
		m_lockedReactionPanelBodyStyle.alignment = bodyAlign;

		return bRetVal;
	}

	//--------------------------------------------------------------------------------------------------

	private bool DrawRecommendedRentalVehiclePanel(bool bRecommendedPanel = false)
	{
		// With true the recommended texts are used, with false the rental texts.
		// m_recommendedVehicle must be set, since its background is read at once.
		if(m_headingStyle == null || m_bodyStyle == null || m_yesStyle == null || m_noStyle == null)
		{
			return false;
		}

		bool bRetVal = false;

		Color oldGUIColor = GUI.color;

		FrontEnd eFrontEnd = FrontEnd.Get;
		
		if(eFrontEnd != null)
		{
			Texture oldBackgroundTexture = m_recommendedVehicle.m_garageBackground;
			// A full-screen overlay is drawn first, then the car background in the layout rect
			// that all buttons below are positioned within.
			Rect backgroundRect = new Rect(0, 0, Screen.width, Screen.height);
			GUI.DrawTexture(backgroundRect, eFrontEnd.m_recommendedCarOverlayTexture);

			Rect CarImageGUIRect = GUIManager.CreateRectAspect(eFrontEnd.m_recommendedCarLayout.m_fPosX, eFrontEnd.m_recommendedCarLayout.m_fPosY, eFrontEnd.m_recommendedCarLayout.m_fWidth, eFrontEnd.m_recommendedCarLayout.m_fAspectRatio);

			if(oldBackgroundTexture != null)
			{
				GUI.DrawTexture(CarImageGUIRect, oldBackgroundTexture);
			}

			// The skin rect is computed from the car layout, and a skin is drawn only when
			// CurrentSkin indexes m_skins.
			eFrontEnd.m_recommendedCarSkinLayout.ComputeRect(eFrontEnd.m_recommendedCarLayout);

			if(GameManager.Get.CurrentSkin >= 0 && m_recommendedVehicle.m_skins.Length > GameManager.Get.CurrentSkin)
			{
				GUI.DrawTexture(FrontEnd.Get.m_recommendedCarSkinLayout.m_pixelRect, m_recommendedVehicle.m_skins[GameManager.Get.CurrentSkin]);
			}

			if(bRecommendedPanel)
			{
				eFrontEnd.m_recommendedCarText.DrawText(eFrontEnd.m_sRecommendedCarText, m_bodyStyle, eFrontEnd.m_recommendedCarColorTitleText);
				eFrontEnd.m_recommendedCarName.DrawText(m_recommendedVehicle.m_sName.ToUpper(), m_headingStyle, Color.black);
				eFrontEnd.m_recommendedCarSubText.DrawText(eFrontEnd.m_sRecommendedCarSubText, m_headingStyle, Color.black);

				GUI.DrawTexture(eFrontEnd.m_recommendedBottomBar.m_pixelRect, eFrontEnd.m_recommendedBottomBar.m_texture);
			}
			else
			{
				eFrontEnd.m_rentalCarText.DrawText(eFrontEnd.m_sRentalCarText, m_bodyStyle, eFrontEnd.m_rentalCarColorTitleText);
				eFrontEnd.m_rentalCarName.DrawText(m_recommendedVehicle.m_sName.ToUpper(), m_headingStyle, Color.black);
				eFrontEnd.m_rentalCarSubText.DrawText(eFrontEnd.m_sRentalCarSubText, m_headingStyle, Color.black);
				
				GUI.DrawTexture(eFrontEnd.m_recommendedBottomBar.m_pixelRect, eFrontEnd.m_recommendedBottomBar.m_texture);
			}

			bool bSwapVehiclePressed = false;
			bool bSwapNoVehiclePressed = false;
			bool bTakeToStorePressed = false;

			bool bVisibleSwapButton = true;
			bool bVisibleNoSwapButton = true;
			bool bVisibleTakeToStoreButton = false;

			// hide swap and no thanks if it's a rental from profilestore + cruiser + not already seen garage logic => show take to stroy button
			if(bRecommendedPanel 
					&& EncryptedPlayerPrefs.GetInt(k_sCruiserToGarageOnRecommendProfileKey, k_nCruiserToGarageOnRecommendDefaultValue) == k_nCruiserToGarageOnRecommendDefaultValue
					&& m_recommendedVehicle != null
					&& m_recommendedVehicle.m_sStoreId.ToLower() == "cruiser")
			{
				bVisibleSwapButton = false;
				bVisibleNoSwapButton = false;
				bVisibleTakeToStoreButton = true;
			}

			Rect absoluteButtonPosition;

			if(bVisibleSwapButton)
			{
				absoluteButtonPosition = GUIManager.CreateRectWithinAspect(CarImageGUIRect, eFrontEnd.m_swapCarButton.m_fPosX, eFrontEnd.m_swapCarButton.m_fPosY, eFrontEnd.m_swapCarButton.m_fWidth, eFrontEnd.m_swapCarButton.m_fAspectRatio);
				// The out argument overwrites absoluteButtonPosition, and the label is placed in
				// the rect the button call returns.
				bSwapVehiclePressed = GUIManager.Get.GUIHoldableButton(absoluteButtonPosition, Vector2.zero, absoluteButtonPosition, eFrontEnd.m_swapCarButton.m_texture, true, out absoluteButtonPosition);
				
				GUI.color = eFrontEnd.m_recommendedCarColorTitleText;
				
				// save anchor
				TextAnchor origVarParamAnchor = m_yesStyle.alignment;
				
				// set left to fix overlap
				m_yesStyle.alignment = TextAnchor.MiddleCenter;
				
				GUI.Label(absoluteButtonPosition, eFrontEnd.m_sSwapText, m_yesStyle);
				
				// revert back to orig to fix uber outline
				m_yesStyle.alignment = origVarParamAnchor;
				
				GUI.color = oldGUIColor;
			}
			if(bVisibleNoSwapButton)
			{
				absoluteButtonPosition = GUIManager.CreateRectWithinAspect(CarImageGUIRect, eFrontEnd.m_keepCarButton.m_fPosX, eFrontEnd.m_keepCarButton.m_fPosY, eFrontEnd.m_keepCarButton.m_fWidth, eFrontEnd.m_keepCarButton.m_fAspectRatio);
				// Releasing Escape counts as keep, and as a result closes the panel like a button
				// press.
				bSwapNoVehiclePressed = Input.GetKeyUp(KeyCode.Escape) || GUIManager.Get.GUIHoldableButton(absoluteButtonPosition, Vector2.zero, absoluteButtonPosition, eFrontEnd.m_keepCarButton.m_texture, true, out absoluteButtonPosition);
				
				GUI.color = eFrontEnd.m_recommendedCarColorTitleText;
				
				// save anchor
				TextAnchor origRecAnchor = m_noStyle.alignment;
				
				// set left to fix overlap
				m_noStyle.alignment = TextAnchor.MiddleCenter;
				
				GUI.Label(absoluteButtonPosition, eFrontEnd.m_sKeepText, m_noStyle);
				
				// revert back to orig to fix uber outline
				m_noStyle.alignment = origRecAnchor;
				
				GUI.color = oldGUIColor;
			}

			if(bVisibleTakeToStoreButton)
			{
				GUIManager.GUIImage eTakeToStoreButton = eFrontEnd.m_TakeToStoreButton;

				if(eTakeToStoreButton != null)
				{
					absoluteButtonPosition = GUIManager.CreateRectWithinAspect(CarImageGUIRect, eTakeToStoreButton.m_fPosX, eTakeToStoreButton.m_fPosY, eTakeToStoreButton.m_fWidth, eTakeToStoreButton.m_fAspectRatio);

					GUIManager guiManager = GUIManager.Get;
					if(guiManager)
					{
						if(eTakeToStoreButton.m_texture != null)
						{
							// In take-to-store mode, Escape also counts as pressing the store
							// button.
							bTakeToStorePressed = Input.GetKeyUp(KeyCode.Escape) || guiManager.GUIHoldableButton(absoluteButtonPosition, Vector2.zero, absoluteButtonPosition, eTakeToStoreButton.m_texture, true, out absoluteButtonPosition);
							GUI.color = eFrontEnd.m_recommendedCarColorTitleText;

							if(m_yesStyle != null)
							{
								// save anchor
								TextAnchor origVarParamAnchor = m_yesStyle.alignment;

								// set left to fix overlap
								m_yesStyle.alignment = TextAnchor.MiddleCenter;

								if(!string.IsNullOrEmpty(eFrontEnd.m_sTakeToStoreText))
								{
									GUI.Label(absoluteButtonPosition, eFrontEnd.m_sTakeToStoreText, m_yesStyle);
								}
								else
								{
									Debug.LogError("Take to store text is null or empty!");
								}

								// revert back to orig to fix uber outline
								m_yesStyle.alignment = origVarParamAnchor;
							}

							GUI.color = oldGUIColor;
						}
						else
						{
							Debug.LogError("Take to store button texture is null!");
						}
					}
					else
					{
						Debug.LogError("GUIManager is null!");
					}
				}
				else
				{
					Debug.LogError("Take to store button is null!");
				}
			}

			// Only swap or keep returns true; take-to-store returns false and closes the panel
			// itself below.
			bRetVal = bSwapVehiclePressed || bSwapNoVehiclePressed;

			if(bSwapVehiclePressed)
			{
				if(bRecommendedPanel)
				{
					// A recommended swap switches to the recommended vehicle, and DrawForeground
					// then loads the level.
					GameManager.Get.CurrentVehicle = m_nRecommendedVehicleId;
				}
				else
				{
					// A rental swap starts buying the vehicle's store product; the level loads
					// after the purchase wait clears.
					GameManager.Get.StartPurchaseStoreProduct(m_recommendedVehicle.m_sStoreId);
				}
			}
			else if(bTakeToStorePressed)
			{
				// The screen's enabled flag is cleared before leaving for the garage.
				enabled = false;

				if(eFrontEnd.m_garageScreenButton != null)
				{
					LevelManager eLevelManager = LevelManager.Get;
					if(eLevelManager)
					{
						// Leaves the current level if a LevelManager exists, then preselects
						// "cruiser" in the garage.
						eLevelManager.Exit(false);
					}

					GameManager eGameManager = GameManager.Get;
					if(eGameManager)
					{
						eGameManager.StartingItem = "cruiser";
					}

					if(m_currentController != null)
					{
						m_currentController.ChangeScreen(eFrontEnd.m_garageScreenButton.m_destinationScreen);

						// The profile is marked so this button is not offered again. The panel,
						// the pending level and the next-level request are then cleared so no
						// level loads after the redirect.
						EncryptedPlayerPrefs.SetInt(k_sCruiserToGarageOnRecommendProfileKey, k_nCruiserToGarageOnRecommendCompleteValue);

						m_bIsRecommendedVechiclePanelActive = false;
						m_nLevelInSelection = -1;

						GameManager.Get.NextLevelRequested = null;
					}
				}
			}
		}

		return bRetVal;
	}

	private bool DrawRewardInterstitial()
	{
		bool bRetVal = false;

		Rect recAbsolutePosition;
		// The whole reward image acts as the button, so a tap anywhere on it or releasing Escape
		// closes the panel.
		bRetVal = Input.GetKeyUp(KeyCode.Escape) || GUIManager.Get.GUIHoldableButton(FrontEnd.Get.m_rewardInterstitial.m_pixelRect, Vector2.zero, FrontEnd.Get.m_rewardInterstitial.m_pixelRect, FrontEnd.Get.m_rewardInterstitial.m_texture, true, out recAbsolutePosition);

		// save aligns
		TextAnchor origBody = m_bodyStyle.alignment;
		TextAnchor origHeading = m_headingStyle.alignment;
		
		// heading top
		m_headingStyle.alignment = FrontEnd.Get.m_rewardInterstitialTopTextAnchor;
		FrontEnd.Get.m_rewardInterstitialTopText.Draw(m_headingStyle, FrontEnd.Get.m_rewardInterstitialTopTextColor);

		// heading bottom
		m_headingStyle.alignment = FrontEnd.Get.m_rewardInterstitialMiddleTextAnchor;
		FrontEnd.Get.m_rewardInterstitialMiddleText.Draw(m_headingStyle, FrontEnd.Get.m_rewardInterstitialMiddleTextColor);

		// body
		m_bodyStyle.alignment = FrontEnd.Get.m_rewardInterstitialBottomTextAnchor;
		FrontEnd.Get.m_rewardInterstitialBottomText.Draw(m_bodyStyle, FrontEnd.Get.m_rewardInterstitialBottomTextColor);

		// revert to orig aligns
		m_bodyStyle.alignment = origBody;
		m_headingStyle.alignment = origHeading;

		return bRetVal;
	}

	private bool DrawDonutInterstitial()
	{
		bool bRetVal = false;

		if(m_bodyStyle == null)
		{
			return false;
		}

		FrontEnd.Get.m_donutInterstitial.Draw();

		Rect recAbsolutePosition;
		bRetVal = Input.GetKeyUp(KeyCode.Escape) || GUIManager.Get.GUIHoldableButton(FrontEnd.Get.m_donutInterstitialBackButton.m_pixelRect, Vector2.zero, FrontEnd.Get.m_donutInterstitialBackButton.m_pixelRect, FrontEnd.Get.m_donutInterstitialBackButton.m_texture, true, out recAbsolutePosition);

		// The first-time texts show until ShownDonutInterstitial is set; after that the reminder
		// texts show.
		if(!GameManager.Get.ShownDonutInterstitial)
		{
			FrontEnd.Get.m_donutInterstitialTopText.DrawText(FrontEnd.Get.m_sDonutInterstitialTopText, m_bodyStyle, FrontEnd.Get.m_donutInterstitialTextColor);

			// save anchor
			TextAnchor origBottomAnchor = m_bodyStyle.alignment;
			
			// set right to fix overlap
			m_bodyStyle.alignment = TextAnchor.MiddleRight;
			FrontEnd.Get.m_donutInterstitialBottomText.DrawText(FrontEnd.Get.m_sDonutInterstitialBottomText, m_bodyStyle, FrontEnd.Get.m_donutInterstitialTextColor);

			// revert back to orig to fix uber outline
			m_bodyStyle.alignment = origBottomAnchor;
		}
		else
		{
			// save anchor
			TextAnchor origBodyAnchor = m_bodyStyle.alignment;

			m_bodyStyle.alignment = FrontEnd.Get.m_donutInterstitialTopTextAnchor;
			FrontEnd.Get.m_donutInterstitialTopTextReminder.DrawText(FrontEnd.Get.m_sDonutInterstitialTopTextReminder, m_bodyStyle, FrontEnd.Get.m_donutInterstitialTextColor);
			m_bodyStyle.alignment = FrontEnd.Get.m_donutInterstitialMiddleTextAnchor;
			FrontEnd.Get.m_donutInterstitialMiddleTextReminder.DrawText(FrontEnd.Get.m_sDonutInterstitialMiddleTextReminder, m_bodyStyle, FrontEnd.Get.m_donutInterstitialTextColor);
			m_bodyStyle.alignment = FrontEnd.Get.m_donutInterstitialBottomTextAnchor;
			FrontEnd.Get.m_donutInterstitialBottomTextReminder.DrawText(FrontEnd.Get.m_sDonutInterstitialBottomTextReminder, m_bodyStyle, FrontEnd.Get.m_donutInterstitialTextColor);

			// revert back to orig to fix uber outline
			m_bodyStyle.alignment = origBodyAnchor;
		}

		// Closing records which version was seen, so OnPushed stops reopening it. With thresholds
		// of 3 and 8, the first panel appears after three levels and the reminder after eight.
		if(bRetVal)
		{
			if(!GameManager.Get.ShownDonutInterstitial)
			{
				GameManager.Get.ShownDonutInterstitial = true;
			}
			else
			{
				GameManager.Get.ShownDonutInterstitialReminder = true;
			}
		}

		return bRetVal;
	}

	/// <summary>
	/// Draws a generic interstitial from a layout: overlay, background, back button, then heading,
	/// body and fine texts, with the same args passed to each. Images are drawn last, on top of the
	/// texts.
	/// </summary>
	private bool DrawInterstitialPanel(FrontEnd.InterstitialPanel panelLayout, params object[] args)
	{
		bool bRetVal = false;
		
		if(m_bodyStyle == null)
		{
			return false;
		}
		
		Rect backgroundRect = new Rect(0, 0, Screen.width, Screen.height);
		GUI.DrawTexture(backgroundRect, FrontEnd.Get.m_interstitialOverlayTexture);
		
		if(FrontEnd.Get.m_interstitialPanelBackground != null)
		{
			FrontEnd.Get.m_interstitialPanelBackground.Draw();
		}
		
		Rect recAbsolutePosition;
		bRetVal = Input.GetKeyUp(KeyCode.Escape) || GUIManager.Get.GUIHoldableButton(FrontEnd.Get.m_interstitialBackButton.m_pixelRect, Vector2.zero, FrontEnd.Get.m_interstitialBackButton.m_pixelRect, FrontEnd.Get.m_interstitialBackButton.m_texture, true, out recAbsolutePosition);

		if(panelLayout.m_headingTexts != null)
		{
			DrawInterstitialTexts(panelLayout.m_headingTexts, m_interstitialPanelHeadingStyle, args);
		}

		if(panelLayout.m_bodyTexts != null)
		{
			DrawInterstitialTexts(panelLayout.m_bodyTexts, m_interstitialPanelBodyStyle, args);
		}

		if(panelLayout.m_fineTexts != null)
		{
			DrawInterstitialTexts(panelLayout.m_fineTexts, m_interstitialPanelFineStyle, args);
		}

		foreach(GUIManager.GUIItem image in panelLayout.m_images)
		{
			image.Draw();
		}

		return bRetVal;
	}

	/// <summary>
	/// Centres every text for drawing and restores the style's alignment afterwards, since the
	/// style object is shared.
	/// </summary>
	private void DrawInterstitialTexts(GUIManager.GUIText[] texts, GUIStyle style, params object[] args)
	{
		TextAnchor origAlignment = style.alignment;

		style.alignment = TextAnchor.MiddleCenter;

		foreach(GUIManager.GUIText text in texts)
		{
			text.Draw(style, Color.white, args);
		}

		style.alignment = origAlignment;
	}

	/// <summary>
	/// Asks GameManager for a recommended vehicle, where -1 means none. On a hit it remembers the
	/// level and car and opens the panel, and returns true so the caller does not load the level
	/// itself. Requires m_garageScreen.
	/// </summary>
	protected bool CheckForRecommendedCar(int nLevelId)
	{
		m_nRecommendedVehicleId = GameManager.Get.GetRecommendedVehicle(nLevelId);

		if(m_nRecommendedVehicleId != -1)
		{
			m_nLevelInSelection = nLevelId;

			m_recommendedVehicle = m_garageScreen.GetCarDescription(m_nRecommendedVehicleId);

			m_bIsRecommendedVechiclePanelActive = true;

			// recommended vehicles panel
			return true;  
		}

		return false;
	}

	/// <summary>
	/// Always opens the rental panel for the current vehicle and returns true; the level then loads
	/// through DrawForeground after the rental is confirmed.
	/// </summary>
	protected bool CheckOnRentalCar(int nLevelId)
	{
		m_nLevelInSelection = nLevelId;
		
		m_recommendedVehicle = m_garageScreen.GetCarDescription(GameManager.Get.CurrentVehicle);

		m_bIsRentalVechiclePanelActive = true;
		
		// recommended vehicles panel
		return true;  
	}

	/// <summary>
	/// Picks the last panel whose type matches, since the loop does not stop early. The panel opens
	/// only if a match was found and the amount is not -1, so passing -1 keeps it closed.
	/// </summary>
	protected void LaunchLockedReactionPanel(FrontEnd.ELockedReactionPanelType type, int amount = 0)
	{
		for(int i=0; i<FrontEnd.Get.m_lockedPanels.Length; i++)
		{
			if(FrontEnd.Get.m_lockedPanels[i].m_type == type)
			{
				m_nLockedReationPanelIndex = i;
			}
		}

		m_nLockedReactionAmountNeeded = amount;

		if(m_nLockedReationPanelIndex != -1 && m_nLockedReactionAmountNeeded != -1)
		{
			m_bIsLockedReactionPanelActive = true;
		}
	}

	/// <summary>
	/// Called from the skip button in DrawTitleBar; does nothing here.
	/// </summary>
	protected virtual void Skip()
	{
		
	}

	/// <summary>
	/// Lets other code know a recommended-vehicle panel is open, and so that the chosen level has
	/// not loaded yet.
	/// </summary>
	public bool IsRecommendedVehiclePanelActive
	{
		get
		{
			return m_bIsRecommendedVechiclePanelActive;
		}
	}
}
