/*
 * Sets the control's app-relative path and turns off its view state after base initialization,
 * adding no child controls.
 */
namespace ASP {


public class chainedexecutectrl_ascx : WebReports.UI.Controls.ChainedExecuteCtrl
{
	public chainedexecutectrl_ascx()
	{
		AppRelativeVirtualPath = "~/ChainedExecuteCtrl.ascx";
	}

	protected override void FrameworkInitialize()
	{
		base.FrameworkInitialize();
		EnableViewState = false;
	}
}
}
