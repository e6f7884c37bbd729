using System;
using Android.App;
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.App;
using Android.Widget;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace Belvabex.ToolboxTouch.Droid.App.Dialogs
{
	public class BusyIndicatorDialog: DialogFragment
	{
		protected string title;
		protected string message;
		protected TextView txtMessage;

		public string Message 
		{
			get
			{
				return message;
			}
			set 
			{
				// A case-insensitive match skips the update. While the message is null, any value
				// is assigned.
				if (message != null && message.Equals(value, StringComparison.OrdinalIgnoreCase))
				{
					return;
				}

				message = value;

				if (txtMessage != null)
				{
					txtMessage.Text = message;   
				}
			}
		}

		/// <summary>
		/// Values travel in the arguments bundle, so they are restored when the fragment is
		/// recreated.
		/// </summary>
		public static BusyIndicatorDialog NewInstance(string title, string message)
		{
			var dialogFragment = new BusyIndicatorDialog();

			var arguments = new Bundle();
			arguments.PutString("title", title);
			arguments.PutString("message", message);
			dialogFragment.Arguments = arguments;

			return dialogFragment;
		}

		/// <summary>
		/// The constructor is protected, so instances come through NewInstance and always carry
		/// arguments.
		/// </summary>
		protected BusyIndicatorDialog()
		{
		}


		public override Dialog OnCreateDialog(Bundle savedInstanceState)
		{
			base.OnCreateDialog(savedInstanceState);

			var currentMessage = Arguments.GetString ("message");
            title = Arguments.GetString("title");

			AlertDialog.Builder builder = new AlertDialog.Builder (Activity);

			// Get the layout inflater
			LayoutInflater inflater = Activity.LayoutInflater;
			View view = inflater.Inflate(Resource.Layout.busy_indicator_dialog_fragment, null);

			txtMessage = view.FindViewById<TextView> (Resource.Id.txtMessage);
			// Assigned after txtMessage is found and written straight to the new view.
			message = currentMessage;
			txtMessage.Text = message;

			// Inflate and set the layout for the dialog
			// Pass null as the parent view because its going in the dialog layout
			builder.SetView(view);

            builder.SetTitle(title);

			// Non-cancellable, so back presses and outside taps leave the dialog open until it is
			// dismissed in code.
			builder.SetCancelable (false);
			AlertDialog dialog = builder.Create();

			return dialog;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = base.OnCreateView(inflater, container, savedInstanceState);

			// Do not cancel the dialog fragment view on touch anywhere on the screen
			Cancelable = false;

			return view; 
		}
	}
}
