using System.Collections.Generic;

using Android.Views;
using Android.Widget;

using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.Droid.App.Activities.Adapters
{
	/// <summary>
	/// The rows of the fleet profile's contact list, one per contact in the order given; a row
	/// shows the contact's name and position.
	/// </summary>
	public class FleetContactsViewAdapter : BaseAdapter
	{
		readonly List<FleetContact> contacts;

		public FleetContactsViewAdapter(List<FleetContact> contacts)
		{
			this.contacts = contacts ?? new List<FleetContact>();
		}

		public override int Count => contacts.Count;

		public override Java.Lang.Object GetItem(int position) => null;

		public override long GetItemId(int position) => position;

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			var view = convertView ?? LayoutInflater.From(parent.Context).Inflate(Resource.Layout.listitemContacts, parent, false);
			var contact = contacts[position];
			var name = view.FindViewById<TextView>(Resource.Id.display_name);
			if (name != null)
				name.Text = $"{contact.FirstName} {contact.LastName}".Trim();
			var detail = view.FindViewById<TextView>(Resource.Id.list_item_text);
			if (detail != null)
				detail.Text = contact.Position;
			return view;
		}
	}
}
