/*
 * Tire product details: size, brand and pattern names, four boolean fitment-position flags and a
 * nullable yearly purchase figure. Fitment and yearly purchase each also have a string form, kept
 * as separate settable properties with nothing here linking them.
 */
namespace Belvabex.ToolboxTouch.Domain.Model.Interfaces.Tires
{
    public interface ITireProductInfo
    {
        string FitmentString { get; set; }
        string YearlyPurchaseString { get; set; }
        string Size { get; set; }
        string BrandName { get; set; }
        string PatternName { get; set; }
        bool FitmentFront { get; set; }
        bool FitmentDrive { get; set; }
        bool FitmentTrailer { get; set; }
        bool FitmentFreeRolling { get; set; }
        double? YearlyPurchase { get; set; }
    }
}
