/// <summary>
/// Draws a bottom-bar button built from stacked images (glow, selected or unselected, preview,
/// overlay) plus a text label. ComputeRects must run before DrawButton, because it lays out each
/// image relative to the parent, glow and selected images. DrawButton draws the glow-tinted
/// selected state or a holdable unselected button. It then shifts the preview, overlay and label by
/// the position the button reports, and returns whether the button was pressed.
/// </summary>
[System.Serializable]
public class BottomBarButton {
    public GUIManager.GUIImage m_glowImage;
    public GUIManager.GUIImage m_selectedImage;
    public GUIManager.GUIImage m_unselectedImage;
    public GUIManager.GUIImage m_previewImage;
    public GUIManager.GUIImage m_overlayImage;
    public string m_text = string.Empty;
    /// <summary>
    /// Tint applied only to the glow image when the button is drawn selected.
    /// </summary>
    public UnityEngine.Color m_glowColor = new UnityEngine.Color(0.807f, 1f, 0.745f, 1f);
    public UnityEngine.Vector2 m_vTextTopCentre = new UnityEngine.Vector2(0.5f, 0.8f);
    public GuiScreen m_destinationScreen;
    private UnityEngine.Rect m_textRect;

    public virtual void ComputeRects(GUIManager.GUIImage parent) {
        // Glow is laid out first because the selected and unselected images are positioned inside
        // it, and preview and overlay inside the selected image.
        this.m_glowImage.ComputeRect(parent, parent.m_pixelRect.height);
        this.m_selectedImage.ComputeRect(this.m_glowImage, -1f);
        this.m_unselectedImage.ComputeRect(this.m_glowImage, -1f);
        this.m_previewImage.ComputeRect(this.m_selectedImage, this.m_selectedImage.m_pixelRect.height);
        this.m_overlayImage.ComputeRect(this.m_selectedImage, this.m_selectedImage.m_pixelRect.height);
        // With the default top-centre (0.5, 0.8), the arguments are 0, 0.8, 1 and 0.2: full width,
        // starting 80% down the selected rect.
        this.m_textRect = GUIManager.CreateRectWithin(this.m_selectedImage.m_pixelRect, this.m_vTextTopCentre.x - 0.5f, this.m_vTextTopCentre.y, 1f, 1f - this.m_vTextTopCentre.y);
    }

    public virtual bool DrawButton(bool bSelected = false, bool bBounce = false) {
        bool bPressed = false;

        // Starts as the selected rect, so a selected button gives a zero offset below.
        var rect = this.m_selectedImage.m_pixelRect;
        var savedColour = UnityEngine.GUI.color;

        if (bSelected) {
            UnityEngine.GUI.color = this.m_glowColor;
            this.m_glowImage.Draw();
            UnityEngine.GUI.color = savedColour;
            this.m_selectedImage.Draw();

        } else {
            // The holdable button writes its own rect back through rect; the difference from the
            // selected rect moves the layers drawn on top.
            bPressed = GUIManager.Get.GUIHoldableButton(this.m_unselectedImage.m_pixelRect, UnityEngine.Vector2.zero, this.m_unselectedImage.m_pixelRect, this.m_unselectedImage.m_texture, true, out rect, bBounce, 1024f);
        }

        float x = rect.x - this.m_selectedImage.m_pixelRect.x;
        float y = rect.y - this.m_selectedImage.m_pixelRect.y;

        // Shifts are undone right after drawing so the stored layout does not drift across
        // repeated frames.
        this.m_previewImage.m_pixelRect.x += x;
        this.m_previewImage.m_pixelRect.y += y;
        this.m_previewImage.Draw();
        this.m_previewImage.m_pixelRect.x -= x;
        this.m_previewImage.m_pixelRect.y -= y;
        // Overlay and label draw in black; the caller's colour is restored before returning.
        UnityEngine.GUI.color = UnityEngine.Color.black;

        this.m_overlayImage.m_pixelRect.x += x;
        this.m_overlayImage.m_pixelRect.y += y;
        this.m_overlayImage.Draw();
        this.m_overlayImage.m_pixelRect.x -= x;
        this.m_overlayImage.m_pixelRect.y -= y;
        this.m_textRect.x += x;
        this.m_textRect.y += y;
        UnityEngine.GUI.Label(this.m_textRect, this.m_text, GUIManager.Get.m_bodyGUIStyle);
        this.m_textRect.x -= x;
        this.m_textRect.y -= y;
        UnityEngine.GUI.color = savedColour;
        return bPressed;
    }
}
