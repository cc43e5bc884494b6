/// <summary>
/// Adds a counter badge to the bottom-bar button, laid out inside the glow image after the base
/// layout. The badge is drawn after the base button only when the count is positive or
/// m_bDisplayAtZero is set.
/// </summary>
[System.Serializable]
public class BottomBarButtonWithCounter : BottomBarButton {
	public GUIManager.GUIImage m_counterImage;
	public GUIManager.GUIText m_counterText;

	/// <summary>
	/// Runtime-only value, not saved with the serialized button.
	/// </summary>
	[System.NonSerialized]
	public int m_nCount;
	public bool m_bDisplayAtZero;

	public BottomBarButtonWithCounter () {
	}

	public override void ComputeRects (GUIManager.GUIImage parent) {
		base.ComputeRects (parent);
		this.m_counterImage.ComputeRect (this.m_glowImage, -1f);
		this.m_counterText.ComputeRect (this.m_counterImage, -1f);
	}

	public override bool DrawButton (bool bSelected = false, bool bBounce = false) {
		// Base drawing happens first so the badge appears on top of the button.
		bool result = base.DrawButton (bSelected, bBounce);
		
		if (this.m_nCount > 0 || this.m_bDisplayAtZero) {
			UnityEngine.Rect rect = this.m_selectedImage.m_pixelRect;
			float x = rect.x - this.m_selectedImage.m_pixelRect.x;
			float y = rect.y - this.m_selectedImage.m_pixelRect.y;
			this.m_counterImage.m_pixelRect.x += x;
			this.m_counterImage.m_pixelRect.y += y;
			this.m_counterImage.Draw ();
			this.m_counterImage.m_pixelRect.x -= x;
			this.m_counterImage.m_pixelRect.y -= y;
			// The count is passed as an argument to the counter text and drawn black in the body
			// style.
			this.m_counterText.Draw (GUIManager.Get.m_bodyGUIStyle, UnityEngine.Color.black, new object[] {
				this.m_nCount
			});
		}
		return result;
	}
}
