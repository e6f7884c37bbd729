/*
 * Service kinds start at 1 and count up in declared order: Rotation is 2, Others is 9, CasingClaim
 * is 10 and Alignment is 11. Each carries a resource code. No member is 0, so default(ServiceType)
 * is unnamed.
 */
using Belvabex.ToolboxTouch.Domain.Attributes;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public enum ServiceType
    {
        [Description(ResourceCode = "ServiceTypeFitmentAndRemoval")]
        FitmentAndRemoval = 1,

        /// <summary>
        /// From here each value is the previous one plus one, so inserting a member above Alignment
        /// changes the numbers of all members below it.
        /// </summary>
        [Description(ResourceCode = "ServiceTypeRotation")]
        Rotation,

        [Description(ResourceCode = "ServiceTypeBalancing")]
        Balancing,

        [Description(ResourceCode = "ServiceTypeNailHoleRepair")]
        NailHoleRepair,

        [Description(ResourceCode = "ServiceTypeSectionRepair")]
        SectionRepair,

        [Description(ResourceCode = "ServiceTypeRegrooving")]
        Regrooving,

        [Description(ResourceCode = "ServiceTypeCasingResale")]
        CasingResale,

        [Description(ResourceCode = "ServiceTypeCasingDisposal")]
        CasingDisposal,

        [Description(ResourceCode = "ServiceTypeOthers")]
        Others,

        [Description(ResourceCode = "ServiceTypeCasingClaim")]
        CasingClaim,

        [Description(ResourceCode = "ServiceTypeAlignment")]
        Alignment
    }
}
