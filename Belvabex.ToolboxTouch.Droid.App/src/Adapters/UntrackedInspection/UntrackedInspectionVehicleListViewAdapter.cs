/*
 * Turns untracked inspection vehicle view models into RecyclerView rows. Each holder gets its own
 * binding context, built from the parent's Android context and the adapter's inflater holder. When
 * a row is bound, the base class attaches the item first. The item's vehicle layout view model is
 * then passed to the holder so it can set up its vehicle layout.
 */
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Belvabex.ToolboxTouch.App.Core.ViewModels.UntrackedInspections;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace Belvabex.ToolboxTouch.Droid.App.Adapters.UntrackedInspection
{
    public class UntrackedInspectionVehicleListViewAdapter : MvxRecyclerAdapter
    {
        public UntrackedInspectionVehicleListViewAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext){}
        
        
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var context = new MvxAndroidBindingContext(parent.Context, BindingContext.LayoutInflaterHolder);
            var binding = InflateViewForHolder(parent, viewType, context);
            return new UntrackedInspectionVehicleViewHolder(binding, context);
        }
        
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // The base call sets the holder's data context before the vehicle layout is applied
            // below.
            base.OnBindViewHolder(holder, position);
            
            var model = GetItem(position) as UntrackedInspectionVehicleViewModel;
            var vehicleViewHolder = holder as UntrackedInspectionVehicleViewHolder;
            
            // The null-conditional call skips holders that are not vehicle holders.
            vehicleViewHolder?.SetVehicleLayout(model.VehicleLayoutViewModel);
            
        }
    }
}
