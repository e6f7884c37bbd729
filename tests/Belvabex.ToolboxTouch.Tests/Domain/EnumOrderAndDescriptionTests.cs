using System;
using System.Collections.Generic;
using System.Linq;
using Belvabex.ToolboxTouch.Domain.Data;
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Model;
using Xunit;

namespace Belvabex.ToolboxTouch.Tests.Domain
{
    /// <summary>
    /// Labels and display order that screens read from the enums' Description and Sort attributes.
    /// </summary>
    public class EnumOrderAndDescriptionTests
    {
        /// <summary>
        /// DescriptionCache gives the ResourceCode of the value's Description (which may differ from
        /// its name), per enum type, and the name itself for a value without one.
        /// </summary>
        [Theory]
        [InlineData(VisitStatus.Audit, "VisitStatusAudit")]
        [InlineData(SuggestedServices.Demount, "Replace")]
        [InlineData(PressureUnit.Kpa, "kPa")]
        [InlineData(TrackedTireStatus.All, "SelectCategory")]
        [InlineData(FleetVisitStatus.Pending, "Pending")]
        public void DescriptionCache_GivesTheResourceCode(object value, string expected)
        {
            Assert.Equal(expected, DescriptionCache.Get((Enum)value));
            Assert.Equal(expected, DescriptionCache.Get((Enum)value));
        }

        /// <summary>
        /// The tracked-tyre lists are ordered by the status's Sort order, not its number, and the
        /// status label table (GetEnumArrayList + resource codes) must hold every status a
        /// mountable tyre can have, or the mount dialog fails on lookup.
        /// </summary>
        [Fact]
        public void TrackedTireStatuses_ListInSortOrder_AndCoverMountableStatuses()
        {
            var expected = new[]
            {
                TrackedTireStatus.InStock, TrackedTireStatus.NewPurchase, TrackedTireStatus.PendingDecision,
                TrackedTireStatus.OnVehicle, TrackedTireStatus.WaitingRepair, TrackedTireStatus.AtRetreadShop,
                TrackedTireStatus.WaitingRegrooving, TrackedTireStatus.Consignment, TrackedTireStatus.Scrapped,
                TrackedTireStatus.All
            };

            var listed = EnumHelper.GetEnumArrayList<TrackedTireStatus>();
            Assert.Equal(expected, listed);
            Assert.Equal(expected, expected.Reverse().OrderBy(s => Belvabex.ToolboxTouch.Domain.Attributes.SortAttribute.GetSortOrder(s)));

            var labels = listed.ToDictionary(s => s, s => s.GetResourceCode());
            foreach (var status in Constants.MountableTireStatuses)
                Assert.True(labels.ContainsKey((TrackedTireStatus)status), "no label for status " + status);
        }

        /// <summary>
        /// Fleets sort by their visit status's Sort order, highest first (not by the stored number),
        /// and by name within one status.
        /// </summary>
        [Fact]
        public void Fleets_SortByVisitStatusSortOrderDescending_ThenByName()
        {
            Fleet F(string name, VisitStatus status) => new Fleet { Name = name, VisitStatus = (byte)status };
            var fleets = new List<Fleet>
            {
                F("A", VisitStatus.InitialContact),
                F("C", VisitStatus.Audit),
                F("D", VisitStatus.FullDetails),
                F("B", VisitStatus.ClosedLost),
                F("A2", VisitStatus.Audit),
            };

            fleets.Sort();

            Assert.Equal(new[] { "B", "A2", "C", "D", "A" }, fleets.Select(f => f.Name));
        }
    }
}
