namespace Belvabex.ToolboxTouch.Domain.Enums
{
    /// <summary>
    /// Why a tracked tyre was moved.
    /// </summary>
    public enum MovementReasonType
    {
        Rotation = 1
    }
}
