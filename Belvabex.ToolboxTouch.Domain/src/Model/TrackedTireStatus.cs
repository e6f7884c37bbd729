using Belvabex.ToolboxTouch.Domain.Attributes;

namespace Belvabex.ToolboxTouch.Domain.Model
{
	/// <summary>
	/// The Sort attribute sets the order used for display, which is not the order of the numeric
	/// values. All is a filter choice shown with the SelectCategory label and is always last.
	/// </summary>
	public enum TrackedTireStatus
	{
		[Description(ResourceCode = "InStock")]
		[Sort(1)]
		InStock = 0,

		[Description(ResourceCode = "AtRetreadShop")]
		[Sort(6)]
		AtRetreadShop = 1,

		[Description(ResourceCode = "OnVehicle")]
		[Sort(4)]
		OnVehicle = 2,

		[Description(ResourceCode = "Scrapped")]
		[Sort(9)]
		Scrapped = 3,

		[Description(ResourceCode = "WaitingRepair")]
		[Sort(5)]
		WaitingRepair = 4,

		[Description(ResourceCode = "WaitingRegrooving")]
		[Sort(7)]
		WaitingRegrooving = 5,

		[Description(ResourceCode = "PendingDecision")]
		[Sort(3)]
		PendingDecision = 6,

		[Description(ResourceCode = "NewPurchase")]
		[Sort(2)]
		NewPurchase = 7,

		[Description(ResourceCode = "Consignment")]
		[Sort(8)]
		Consignment = 8,

		[Description(ResourceCode = "SelectCategory")]
		[Sort(10)]
		All = 9,

		// Names used by callers elsewhere in the app; they come after the values above and have no
		// description or sort order of their own.
		Demounted,
		NotOnVehicle,
		PendingRemoval,
		// Set by a rotation on the inspection it closes, so that the save takes the tyre off before
		// it is mounted at its new position.
		RepairedReturned
	}
}
