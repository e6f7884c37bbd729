/*
 * Holds fleet and depot models, fleets and user info in one lazily created shared instance that
 * callers reach through GetInstance.
 */
using System;
using Belvabex.ToolboxTouch.Domain.Model;
using System.Collections.Generic;

namespace Belvabex.Common.App.Core
{
    public class DownloadedDataHelper
    {
		/// <summary>
		/// Every property starts null or false until a caller assigns it.
		/// </summary>
		public List<FleetModel> Savedfleets { get; set; }
		public List<DepotModel> SavedDepots { get; set; }
        public List<Fleet> Fleets { get; set; }
		[Obsolete("This property only using by UWP. We need to remove this after UWP decommission")]
		public bool IsKPAConvActivated { get; set; }
		public User UserInfo { get; set; }

		private static DownloadedDataHelper helper;
		public static DownloadedDataHelper GetInstance()
		{
			if (helper == null)
			{
				helper = new DownloadedDataHelper();
			}
			return helper;
		}

		/// <summary>
		/// The private constructor forces all access through GetInstance.
		/// </summary>
		private DownloadedDataHelper()
		{
		}
	}
}
