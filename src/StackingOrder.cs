// HUD sprite depths (position.z); smaller is drawn in front. Counter and clock backs lie at 19 and
// above, the static HUD at 17 (IngameHUD.k_nStaticHUDDepth).
public enum StackingOrder
{
	BULLETIN = 16,
	HEADLINE = 17,
	CONSUMABLE = 18,
}
