namespace Belvabex.Common.App.Core
{
    /// <summary>
    /// Size of the text on vehicle layout buttons. Default is the first member, value 0.
    /// </summary>
    public enum VehicleLayoutButtonTextSize
    {
        Default,
        Large,
        // Smaller than Default, for the compact layouts beside an inspection.
        Small
    }
}
