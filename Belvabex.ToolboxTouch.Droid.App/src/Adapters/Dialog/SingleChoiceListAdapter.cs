/*
 * Feeds single choice dialog items to an Android list, showing two text lines and a radio button
 * in each row. GetView reuses rows through a view holder stored in the view's Tag. It inflates the
 * layout only when no holder is found.
 */
using System;
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using Belvabex.Common.App.Core.Models.Dialog;

namespace Belvabex.ToolboxTouch.Droid.App.Adapters.Dialog
{
    public class SingleChoiceListAdapter : BaseAdapter<ISingleChoiceDialogItem>
    {
        /// <summary>
        /// The list is kept by reference, so Count and indexing reflect the caller's list, and
        /// changes appear only after NotifyDataSetChanged.
        /// </summary>
        private List<ISingleChoiceDialogItem> items;

        public SingleChoiceListAdapter(List<ISingleChoiceDialogItem> items)
        {
            this.items = items;
        }

        public override ISingleChoiceDialogItem this[int position] => items[position];

        public override int Count => items.Count;

        /// <summary>
        /// Row ids come from each item's Id rather than its position.
        /// </summary>
        public override long GetItemId(int position) => this[position].Id;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var viewHolder = convertView?.Tag as SingleChoiceItemViewHolder;

            if (viewHolder == null)
            {
                // attachToRoot is false because the list adds the returned view itself; passing
                // parent still lets the layout params resolve.
                var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.ListItemDialogSingleChoices, parent, false);

                viewHolder = new SingleChoiceItemViewHolder
                {
                    FirstLine = view.FindViewById<TextView>(Resource.Id.dialog_single_choice_item_first_line),
                    SecoundLine = view.FindViewById<TextView>(Resource.Id.dialog_single_choice_item_secound_line),
                    RadioButton = view.FindViewById<RadioButton>(Resource.Id.dialog_single_choice_item_radiobutton),
                };

                view.Tag = viewHolder;
                convertView = view;
            }

            // Every field is rewritten from the item, including IsChecked, so a recycled row never
            // keeps the previous row's checked state.
            viewHolder.FirstLine.Text = items[position].FirstLine;
            viewHolder.SecoundLine.Text = items[position].SecoundLine;
            viewHolder.RadioButton.Checked = items[position].IsChecked;

            return convertView;
        }

        /// <summary>
        /// Derives from Java.Lang.Object because View.Tag holds a Java object.
        /// </summary>
        private class SingleChoiceItemViewHolder : Java.Lang.Object
        {
            public TextView FirstLine { get; set; }
            public TextView SecoundLine { get; set; }
            public RadioButton RadioButton { get; set; }
        }
    }
}
