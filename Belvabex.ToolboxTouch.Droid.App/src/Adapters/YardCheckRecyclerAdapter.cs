/*
 * Recycler adapter that connects the YardCheckInspection view in each bound row to that row's
 * InspectionDetailCellViewModel. It keeps the connected views so they can drop their subscriptions
 * later. OnBindViewHolder and InflateViewForHolder store the latest row view and position in
 * shared fields, and OnMvxViewHolderBound reads those fields, so the hook depends on them still
 * holding the row just bound. On a collection reset, every tracked inspection is unsubscribed and
 * the list is cleared before the base adapter refreshes.
 */
using AndroidX.Core.Widget;
using AndroidX.RecyclerView.Widget;
using Android.Views;
using Belvabex.ToolboxTouch.Droid.App.Views;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using System.Collections.Generic;
using System.Collections.Specialized;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using MvvmCross.DroidX.RecyclerView.ItemTemplates;
using MvvmCross.DroidX.RecyclerView.Model;
using Java.Lang;

namespace Belvabex.ToolboxTouch.Droid.App.Adapters
{
    public class YardCheckRecyclerAdapter : MvxRecyclerAdapter
    {
        /// <summary>
        /// This holds the row view most recently inflated or bound, and it is shared across all
        /// rows rather than kept per row.
        /// </summary>
        private View itemView;
        public NestedScrollView ParentScrollView { get; set; }
        /// <summary>
        /// Position from the last OnBindViewHolder call, passed on to the inspection view.
        /// </summary>
        private int position;

        /// <summary>
        /// Taken from the parent in the inflate call, and the cast requires that parent to be an
        /// MvxRecyclerView.
        /// </summary>
        private MvxRecyclerView recyclerView;

        /// <summary>
        /// Inspection views that were given a view model, emptied only on a reset.
        /// </summary>
        private List<YardCheckInspection> yardCheckInspections;

        public YardCheckRecyclerAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext)
        {
            yardCheckInspections = new List<YardCheckInspection>();
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Each holder gets its own binding context that shares the adapter's layout inflater
            // holder.
            var bindingContext = new MvxAndroidBindingContext(parent.Context, BindingContext.LayoutInflaterHolder);
            var itemView = InflateViewForHolder(parent, viewType, bindingContext);
            return new YardCheckRecyclerViewHolder(itemView, bindingContext);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position, IList<Object> payloads)
        {
            // These are set before the base call so that the bound hook can read this holder's
            // view and position.
            itemView = holder.ItemView;
            this.position = position;
            base.OnBindViewHolder(holder, position, payloads);
        }

        public override void NotifyDataSetChanged(NotifyCollectionChangedEventArgs e)
        {
            // Only a full reset unsubscribes; other kinds of change leave the tracked inspections
            // as they are.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                foreach (var x in yardCheckInspections)
                {
                    x.UnsubscribeFromViewModel();
                }
                yardCheckInspections.Clear();
            }
            base.NotifyDataSetChanged(e);
        }

        protected override View InflateViewForHolder(ViewGroup parent, int viewType, IMvxAndroidBindingContext bindingContext)
        {
            var inflateViewForHolder = base.InflateViewForHolder(parent, viewType, bindingContext);

            recyclerView = (MvxRecyclerView)parent;
            itemView = inflateViewForHolder;

            return inflateViewForHolder;
        }

        protected override void OnMvxViewHolderBound(MvxViewHolderBoundEventArgs obj)
        {
            base.OnMvxViewHolderBound(obj);
            // The inspection view is looked up inside the stored row view, and rows without it are
            // skipped.
            var inspection = itemView.FindViewById<YardCheckInspection>(Resource.Id.yard_check_inspection);
            if (inspection != null)
            {
                // DataContext is cast directly, so any row containing this view must be bound to
                // an InspectionDetailCellViewModel.
                inspection.SubscribeToNewViewModel((InspectionDetailCellViewModel)obj.DataContext);
                inspection.Position = position;
                inspection.RecyclerView = recyclerView;
                inspection.ParentScrollView = ParentScrollView;
                yardCheckInspections.Add(inspection);
            }
        }
    }
}
