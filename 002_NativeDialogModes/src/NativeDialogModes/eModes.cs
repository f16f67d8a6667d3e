/*
 * Two dialog modes, implicitly numbered: the webview mode is zero and the share mode is one.
 */
namespace NativeDialogModes
{
	public enum eModes
	{
		WEBVIEW_DIALOG_MODE,
		FAST_APP_SWITCH_SHARE_DIALOG
	};
}
