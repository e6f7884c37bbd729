/*
 * Re-exposes the inherited view model as TViewModel, casting on read and passing writes through
 * unchanged.
 */
using MvvmCross.Platforms.Android.Views;
using MvvmCross.ViewModels;

namespace Belvabex.ToolboxTouch.Droid.App.Activities
{
	public abstract class BaseActivity<TViewModel> : BaseActivity
		where TViewModel : class, IMvxViewModel
	{
		public new TViewModel ViewModel
		{
			get => (TViewModel)base.ViewModel;
			set => base.ViewModel = value;
		}
	}
}
