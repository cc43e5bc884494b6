using UnityEngine;

/// <summary>
/// Base for menu screens. Update and draw are required, while the push and pop hooks are optional.
/// </summary>
public abstract class GuiScreen : MonoBehaviour {

	public abstract IGuiScreenController CurrentController { get; set; }
	public abstract void GuiUpdate();
	public abstract void GuiDraw();
	
    //base class implementation just does nothing, in order to make it optional for GuiScreen implementers
    public virtual void OnPushed() {}
     
    public virtual void OnPopped() {}
}
