namespace Belvabex.ToolboxTouch.Domain.Enums
{
    /// <summary>
    /// Kinds of information submitted with a tracker inspection.
    /// </summary>
    public enum SubmissionInfoType
    {
        Inspection,
        Movement,
        Rotation,
        TireDisposal
    }
}
