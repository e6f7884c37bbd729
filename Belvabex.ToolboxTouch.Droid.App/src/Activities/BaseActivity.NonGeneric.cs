using System.Linq;

using Belvabex.Common.App.Core.Colors;

using Belvabex.ToolboxTouch.Droid.App.Interfaces;

using MvvmCross.Platforms.Android.Views;

namespace Belvabex.ToolboxTouch.Droid.App.Activities
{
	/// <summary>
	/// The app's activity base. The back key goes to the fragment on top when that fragment
	/// handles back navigation itself (IHandleBackNavigation); otherwise the activity goes back
	/// as usual. Like BaseFragment, it offers the theme colours and a StyleView hook.
	/// </summary>
	public abstract class BaseActivity : MvxActivity
	{
		protected BaseActivity()
		{
			ToolboxColors = new ToolboxColors();
		}

		protected ToolboxColors ToolboxColors { get; private set; }

		/// <summary>
		/// Subclasses style their views here, once the layout is set.
		/// </summary>
		protected virtual void StyleView()
		{
		}

		public override void OnBackPressed()
		{
			var handler = SupportFragmentManager.Fragments
				.OfType<IHandleBackNavigation>()
				.LastOrDefault();

			if (handler != null)
			{
				handler.HandleOnBackPressed();
				return;
			}

			base.OnBackPressed();
		}
	}
}
