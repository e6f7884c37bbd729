namespace Belvabex.ToolboxTouch.Droid.App.Interfaces
{
	/// <summary>
	/// A fragment that decides itself what the back key does; the hosting activity hands the back
	/// press to the fragment on top instead of popping it.
	/// </summary>
	public interface IHandleBackNavigation
	{
		void HandleOnBackPressed();
	}
}
