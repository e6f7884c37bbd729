/*
 * Wraps a FleetVisit domain object for display. Its id, fleet, assignee, objective and status are
 * read-only properties that read the wrapped object on every get. A settable ItemPosition is the
 * only value held by the view model itself.
 */
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Domain.Model;
using System;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    public class FleetVisitViewModel: BaseViewModel
    {
        private readonly FleetVisit _fleetVisit;

        public int Id
        {
            get
            {
                return _fleetVisit.Id;
            }
        }
        public int FleetId
        {
            get
            {
                return _fleetVisit.FleetId;
            }
        }
        public string FleetName
        {
            get
            {
                return _fleetVisit.FleetName;
            }
        }
        public string AssignedTo
        {
            get
            {
                return _fleetVisit.AssignedTo;
            }
        }
        public string Objective
        {
            get
            {
                return _fleetVisit.Objective;
            }
        }

        public byte? FleetVisitStatus
        {
            get
            {
                return _fleetVisit.FleetVisitStatus;
            }
        }

        /// <summary>
        /// Kept only on the view model and never written back to the FleetVisit.
        /// </summary>
        public int ItemPosition
        {
            get;
            set;
        }
        /// <summary>
        /// Rejects a null FleetVisit at construction, so the pass-through getters never read
        /// through a null reference.
        /// </summary>
        public FleetVisitViewModel(FleetVisit fleetVisit) : base()
        {
            if (fleetVisit is null)
            {
                throw new ArgumentNullException("fleetvisit");
            }

            _fleetVisit = fleetVisit;


        }
    }
}
