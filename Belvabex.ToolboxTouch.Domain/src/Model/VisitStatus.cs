/*
 * Visit stages, each tagged with one resource code that is used for both its metadata and its
 * description, plus a Sort position that is independent of its numeric value.
 */
using Belvabex.ToolboxTouch.Domain.Attributes;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public enum VisitStatus
    {
        /// <summary>
        /// Values start at 1, so default(VisitStatus), which is 0, matches no member.
        /// </summary>
        [VisitStatusMeta(ResourceCode = "VisitStatusInitialContact"), Description(ResourceCode = "VisitStatusInitialContact"), Sort(0)]
        InitialContact = 1,
        [VisitStatusMeta(ResourceCode = "VisitStatusAudit"), Description(ResourceCode = "VisitStatusAudit"), Sort(2)]
        Audit,
        [VisitStatusMeta(ResourceCode = "VisitStatusProposal"), Description(ResourceCode = "VisitStatusProposal"), Sort(4)]
        Proposal,
        [VisitStatusMeta(ResourceCode = "VisitStatusClosedWon"), Description(ResourceCode = "VisitStatusClosedWon"), Sort(6)]
        ClosedWon,
        [VisitStatusMeta(ResourceCode = "VisitStatusClosedLost"), Description(ResourceCode = "VisitStatusClosedLost"), Sort(7)]
        ClosedLost,

        /// <summary>
        /// The numeric values and the Sort order disagree. For example, FullDetails is 6 but has
        /// Sort 1, so it sorts between InitialContact (Sort 0) and Audit (Sort 2).
        /// </summary>
        [VisitStatusMeta(ResourceCode = "VisitStatusFullDetails"), Description(ResourceCode = "VisitStatusFullDetails"), Sort(1)]
        FullDetails,
        [VisitStatusMeta(ResourceCode = "VisitStatusTyreTrials"), Description(ResourceCode = "VisitStatusTyreTrials"), Sort(3)]
        TyreTrials,
        [VisitStatusMeta(ResourceCode = "VisitStatusPurchase"), Description(ResourceCode = "VisitStatusPurchase"), Sort(5)]
        Purchase
    }
}
