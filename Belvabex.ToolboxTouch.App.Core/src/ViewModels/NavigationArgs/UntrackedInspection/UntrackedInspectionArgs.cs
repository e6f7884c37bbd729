/*
 * Options for the untracked inspection page, created only through two factories. One builds a new
 * inspection identified by vehicle id, the other an existing one identified by inspection id. Each
 * factory leaves the other id null, so a consumer can tell which path built the object.
 */
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs.UntrackedInspection
{
    public class UntrackedInspectionArgs
    {
        private UntrackedInspectionArgs()
        {
        }

        public int? VehicleId { get; private set; }

        public int? InspectionId { get; private set; }

        public bool IsNewInspection { get; private set; }

        public UntrackedInspectionDetail CurrentUntrackedInspectionDetail { get; private set; }

        public Domain.Model.UntrackedInspection UntrackedInspection { get; private set; }

        public static UntrackedInspectionArgs NewInspection(int vehicleId)
        {
            return new UntrackedInspectionArgs
            {
                VehicleId = vehicleId,
                InspectionId = null,
                IsNewInspection = true
            };
        }

        /// <summary>
        /// IsNewInspection can still be true on this path, and the inspection and its current
        /// detail may be passed along. All three default to false or null.
        /// </summary>
        public static UntrackedInspectionArgs EditInspection(
            int inspectionId, 
            bool isNewInspection = false,
            Domain.Model.UntrackedInspection untrackedInspection = null,
            UntrackedInspectionDetail currentUntrackedInspectionDetail = null)
        {
            return new UntrackedInspectionArgs
            {
                VehicleId = null,
                InspectionId = inspectionId,
                IsNewInspection = isNewInspection,
                UntrackedInspection = untrackedInspection,
                CurrentUntrackedInspectionDetail = currentUntrackedInspectionDetail
            };
        }
    }
}
