/// <summary>
/// The messages the popup can show, each with its localized title and text.
/// </summary>
public enum PopupMessagesKeys
{
	ConfirmQuit,
	ConfirmNewGame,
	ConfirmSaveSettings,
	ConfirmKeepSettings,
	ConfirmResetSettings,
	ConfirmQuitToMenu,
	SetKeyBinding,
	CompletedDemo
}
