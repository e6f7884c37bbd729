namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    /// <summary>
    /// A tracked tire together with its status, as listed when a tire is picked for a position.
    /// </summary>
    internal class TrackedTireStatusPair<TTrackedTire, TStatus>
    {
        public TTrackedTire TrackedTire { get; set; }

        public TStatus StatusEnum { get; set; }
    }
}
