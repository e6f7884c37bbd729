/*
 * Upload envelope holding a fleet id, a device id, one UntrackedInspection and its date as a
 * string. The empty constructor sets nothing, so every member starts at its default.
 */
using Belvabex.ToolboxTouch.Domain.Validation;


namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class UntrackedInspectionUpload : ValidatableBindableBase
    {
        public UntrackedInspectionUpload()	{	}

        public int FleetId { get; set; }
        public string DeviceId { get; set; }
        public UntrackedInspection UntrackedInspection { get; set; }
        public string UntrackedInspectionDate { get; set; }
    }
}
