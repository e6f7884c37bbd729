/*
 * An immutable pair of a casing string and a set of scrapped inspection photos for the photo
 * report page, set once through the constructor.
 */
using System.Collections.Generic;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs
{
    public class ScrappedInspectionPhotoReportPageArgs
    {
        public ScrappedInspectionPhotoReportPageArgs(
            string casing,
            IEnumerable<ScrappedInspectionPhoto> photos)
        {
            Casing = casing;
            Photos = photos;
        }

        public string Casing { get; }

        public IEnumerable<ScrappedInspectionPhoto> Photos { get; }
    }
}
