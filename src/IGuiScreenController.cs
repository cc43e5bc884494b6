// The screen stack that menu screens are pushed onto (FrontEnd holds it).
public interface IGuiScreenController
{
	GuiScreen CurrentScreen { get; }
	void ChangeScreen(GuiScreen screen);
	void PushScreen(GuiScreen screen);
	void PopScreen();
}
