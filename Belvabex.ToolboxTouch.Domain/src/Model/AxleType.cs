/*
 * Lists the axle kinds with values 1 to 8, each carrying a ResourceCode in its Description
 * attribute. No member has the value 0, so default(AxleType) is not a named value.
 */
using Belvabex.ToolboxTouch.Domain.Attributes;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public enum AxleType
    {
        [Description(ResourceCode = "Steer")]
        Steer = 1,

        [Description(ResourceCode = "Drive")]
        Drive = 2,

        [Description(ResourceCode = "Free Rolling")]
        FreeRolling = 3,

        [Description(ResourceCode = "Steer Drive")]
        SteerDrive = 4,

        [Description(ResourceCode = "Lift")]
        Lift = 5,

        [Description(ResourceCode = "Tag")]
        Tag = 6,

        [Description(ResourceCode = "Trailer Lift")]
        TrailerLift = 7,

        [Description(ResourceCode = "Trailer Steer")]
        TrailerSteer = 8
    }
}
