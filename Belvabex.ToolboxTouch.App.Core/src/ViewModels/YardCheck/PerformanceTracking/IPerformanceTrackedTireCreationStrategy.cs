/*
 * Builds a performance tracking tire from stepwise choices. Size, brand, pattern and casing each
 * have an async Select call and a name getter, and a size can also be preset. Selections can be
 * reset or loaded from an existing tire, and GetTireFromSelections returns a tire built from the
 * current choices.
 */
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.PerformanceTracking.Model;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.PerformanceTracking
{
    public interface IPerformanceTrackedTireCreationStrategy
    {
        Task Populate();

        Task<double?> GetOriginalTreadDepth();

        Task<PerformanceTrackingTire> GetTireFromSelections();

        Task SelectSize();

        void SetPrepopulatedSize(Size size);

        Task SelectBrand();

        Task SelectPattern();

        Task SelectCasing();

        void ResetSelections();

        string GetSizeName();

        string GetBrandName();

        string GetPatternName();

        string GetCasingName();

        Task SetExistingSelections(PerformanceTrackingTire tire);
    }
}
