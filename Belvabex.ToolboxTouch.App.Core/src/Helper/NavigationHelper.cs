/*
 * Holds process-wide navigation state in static fields that any code can read or overwrite: the
 * last selected fleet, depot, vehicle, view and tab, the last navigation parameter, a
 * back-navigation flag and a sensor mapping collection.
 */
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Model;
using System.Collections.Generic;

namespace Belvabex.ToolboxTouch.App.Core.Helper
{
    public class NavigationHelper
    {
        /// <summary>
        /// Starts at 0 until assigned.
        /// </summary>
        public static int LastSelectedFleetId = new int();
        public static Depot LastSelectedDepot;
        public static Vehicle LastSelectedVehicle;
        /// <summary>
        /// Keyed by int, each entry a list of string-to-string dictionaries. The single shared
        /// instance is created once here.
        /// </summary>
        public static Dictionary<int, List<Dictionary<string, string>>> TMSensorMappingColl = new Dictionary<int, List<Dictionary<string, string>>>();
        public static string LastSelectedView;
        public static string LastSelectedFleetTab;
        public static PageNavigationParameter LastParameter;
        public static bool IsBackNavigation;

        /// <summary>
        /// Instances hold no state of their own; every reader sees the same static values.
        /// </summary>
        public NavigationHelper()
        {
            
        }
    }
}
