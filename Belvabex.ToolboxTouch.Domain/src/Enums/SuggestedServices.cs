/*
 * Suggested tyre and wheel services, numbered explicitly from 1 to 14. Each value carries the
 * project's Description attribute, whose ResourceCode string is the key a caller reads instead of
 * the enum name. The key usually matches the member name, but Demount uses "Replace", so look up
 * text by ResourceCode rather than by the name.
 */
using Belvabex.ToolboxTouch.Domain.Attributes;

namespace Belvabex.ToolboxTouch.Domain.Enums
{
    public enum SuggestedServices
    {
        [Description(ResourceCode = "AdjustPressure")] AdjustPressure = 1,
        [Description(ResourceCode = "AlignAxle")] AlignAxle = 2,
        [Description(ResourceCode = "Replace")] Demount = 3,
        [Description(ResourceCode = "Regroove")] Regroove = 4,
        [Description(ResourceCode = "Retread")] Retread = 5,
        [Description(ResourceCode = "Rotate")] Rotate = 6,
        [Description(ResourceCode = "TurnOnRim")] TurnOnRim = 7,
        [Description(ResourceCode = "Repair")] Repair = 8,
        [Description(ResourceCode = "ReplaceWheelBolt")] ReplaceWheelBolt = 9,
        [Description(ResourceCode = "ReplaceWheelNut")] ReplaceWheelNut = 10,
        [Description(ResourceCode = "TightenWheelNut")] TightenWheelNut = 11,
        [Description(ResourceCode = "ReplaceRim")] ReplaceRim = 12,
        [Description(ResourceCode = "ReplaceValveCore")] ReplaceValveCore = 13,
        [Description(ResourceCode = "SuggestedServicesInstallValveExtension")] SuggestedServicesInstallValveExtension = 14
    }
}
