using Android.App;
using Android.OS;

using Belvabex.ToolboxTouch.Droid.App.Fragments;

using MvvmCross.ViewModels;

namespace Belvabex.ToolboxTouch.Droid.App.Activities
{
	/// <summary>
	/// An activity that hosts a flow of fragments: it shows its container layout and puts the
	/// flow's first fragment, bound to the activity's own view model, into the content frame.
	/// Later fragments of the flow replace it through their presentation attributes.
	/// </summary>
	public abstract class ContainerLayoutActivity<TViewModel, TFragment> : BaseActivity<TViewModel>
		where TViewModel : class, IMvxViewModel
		where TFragment : BaseFragment<TViewModel>, new()
	{
		protected abstract int LayoutId { get; }

		protected abstract int ContentFrameId { get; }

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			SetContentView(LayoutId);

			if (savedInstanceState == null)
			{
				var fragment = new TFragment { ViewModel = ViewModel };
				SupportFragmentManager.BeginTransaction()
					.Replace(ContentFrameId, fragment, typeof(TFragment).FullName)
					.Commit();
			}
		}
	}
}
