/*
 * Resolves the app's color palette. The constructor reads the downloaded user's AppTheme once and
 * keeps either a light or a dark theme object, and every public property forwards to that object.
 * Each theme class defines only the colors that differ between the themes. The rest comes from
 * InvariantThemeColors, whose public properties complete each theme's IToolboxColors
 * implementation. The theme is fixed for the lifetime of an instance, so a later theme change
 * shows only in instances created after it.
 */
using System;

namespace Belvabex.Common.App.Core.Colors
{
    public class ToolboxColors : IToolboxColors
    {
        /// <summary>
        /// Set only in the constructor and never null afterwards, so the forwarding getters need no
        /// checks.
        /// </summary>
        readonly IToolboxColors currentTheme;

        /// <summary>
        /// DownloadedDataHelper.GetInstance() must be usable when this runs; its UserInfo may be
        /// null, which falls back to the light theme.
        /// </summary>
        public ToolboxColors()
        {
            var userInfo = DownloadedDataHelper.GetInstance().UserInfo;
            // The light theme is chosen for a missing user, a null or empty AppTheme, or a value
            // whose ToUpper() is "LIGHT". Every other value selects the dark theme, including
            // unexpected text such as "Blue".
            if (userInfo == null || string.IsNullOrEmpty(userInfo.AppTheme) || userInfo.AppTheme.ToUpper() == "LIGHT")
            {
                currentTheme = new LightThemeColors();
            }
            else
            {
                currentTheme = new DarkThemeColors();
            }
        }

        /// <summary>
        /// Each property below only forwards to currentTheme, so the value depends on which theme
        /// class, or its InvariantThemeColors base, declares that member. For example, Background
        /// gives "#FFFFFF" under the light theme and "#29303A" under the dark one.
        /// </summary>
        public string Background { get { return currentTheme.Background; } }
        public string TopMenuBackground { get { return currentTheme.TopMenuBackground; } }
        public string TopMenuForeground { get { return currentTheme.TopMenuForeground; } }
        public string Label { get { return currentTheme.Label; } }

        public string SecondaryText { get { return currentTheme.SecondaryText; } }
        public string SectionBackground { get { return currentTheme.SectionBackground; } }
        public string TextField { get { return currentTheme.TextField; } }
        public string Placeholder { get { return currentTheme.Placeholder; } }
        public string Critical { get { return currentTheme.Critical; } }
        public string Warning { get { return currentTheme.Warning; } }
        public string SearchBarBackground { get { return currentTheme.SearchBarBackground; } }
        public string SearchBarText { get { return currentTheme.SearchBarText; } }

        public string Active { get { return currentTheme.Active; } }
        public string Inactive { get { return currentTheme.Inactive; } }
        public string AdvancedSearchForeground { get { return currentTheme.AdvancedSearchForeground; } }
        public string AdvancedSearchBackground { get { return currentTheme.AdvancedSearchBackground; } }
        public string BluetoothDisconnectedColor { get { return currentTheme.BluetoothDisconnectedColor; } }

        public string BluetoothConnectedColor { get { return currentTheme.BluetoothConnectedColor; } }

        public string ExpandableHint { get { return currentTheme.ExpandableHint; } }

        public string SectionHeaderText { get { return currentTheme.SectionHeaderText; } }

        public string SectionHeaderBackground { get { return currentTheme.SectionHeaderBackground; } }

        public string PrimaryForeColor { get { return currentTheme.PrimaryForeColor; } }

        public string BottomNavigationBackgroundColor { get { return currentTheme.BottomNavigationBackgroundColor; } }

        public string BottomNavigationDivider { get { return currentTheme.BottomNavigationDivider; } }

        public string BottomNavigationDividerDark { get { return currentTheme.BottomNavigationDividerDark; } }

        public string QRIconColor { get { return currentTheme.QRIconColor; } }

        public string ErrorTextColor { get { return currentTheme.ErrorTextColor; } }

        public string ButtonColor { get { return currentTheme.ButtonColor; } }

        public string GroupHeaderTextColor
        {
            get
            {
                return currentTheme.GroupHeaderTextColor;
            }
        }

        public string BlueIndicator { get { return currentTheme.BlueIndicator; } }

        public string DialogForeColor { get { return currentTheme.DialogForeColor; } }

        public string TopMenuBGColor { get { return currentTheme.TopMenuBGColor; } }

        public string WarningTyreColor { get { return currentTheme.WarningTyreColor; } }

        public string GreenColor { get { return currentTheme.GreenColor; } }

        public string ConfirmedTyreColor { get { return currentTheme.ConfirmedTyreColor; } }

        public string ActiveSelectionColor { get { return currentTheme.ActiveSelectionColor; } }

        public string SelectedTyreColor { get { return currentTheme.SelectedTyreColor; } }

        public string YardCheckRemoveButtonColor { get { return currentTheme.YardCheckRemoveButtonColor; } }

        public string VehicleGraphicSelectedItem { get { return currentTheme.VehicleGraphicSelectedItem; } }
        
        public string StandardButtonColor { get { return currentTheme.StandardButtonColor; } }
        
        public string DarkBackgroundColor { get { return currentTheme.DarkBackgroundColor; } }
        
        public string LightTextColor { get { return currentTheme.LightTextColor; } }
        
        public string NotMountedOrInspectedColor { get { return currentTheme.NotMountedOrInspectedColor; } }

        public string AlternatingRowBackground { get { return currentTheme.AlternatingRowBackground; } }

        public string SectionHeaderTextColor { get { return currentTheme.SectionHeaderTextColor; } }

        public string WarningButtonColor { get { return currentTheme.WarningButtonColor; } }

        public string OnVehicleColor { get { return currentTheme.OnVehicleColor; } }

        public string TemperatureCoolColor { get { return currentTheme.TemperatureCoolColor; } }

        public string TemperatureHotColor { get { return currentTheme.TemperatureHotColor; } }

        public string TPMSActiveColor { get { return currentTheme.TPMSActiveColor; } }

        public string PredictiveTaskSelectedBackgroundColor { get { return currentTheme.PredictiveTaskSelectedBackgroundColor; } }

        public string TPMSRemoveBackgroundColor { get { return currentTheme.TPMSRemoveBackgroundColor; } }

        /// <summary>
        /// Implements IToolboxColors partly through its own properties and partly through public
        /// members inherited from InvariantThemeColors. C# interface mapping searches this class
        /// before its base, so a property declared here takes precedence over a same-named one in
        /// the base.
        /// </summary>
        class DarkThemeColors : InvariantThemeColors,  IToolboxColors
        {
            /// <summary>
            /// Keep these in step with LightThemeColors; both classes declare the same fifteen
            /// members. A member missing from one theme and also from InvariantThemeColors breaks
            /// compilation.
            /// </summary>
            public string Background { get { return "#29303A"; } }
            public string TopMenuBackground { get { return "#333A42"; } }
            public string Label { get { return "#FFFFFF"; } }
            public string SecondaryText { get { return "#D0D0D0"; } }
            public string SectionBackground { get { return "#222B34"; } }
            public string Placeholder { get { return "#BFBFBF"; } }

            /// <summary>
            /// The dark theme uses the same value here as for SectionBackground ("#222B34"); the
            /// light theme gives the two different values.
            /// </summary>
            public string SearchBarBackground { get { return "#222B34"; } }
         
            public string AdvancedSearchBackground { get { return "#333A42"; } }

            public string ExpandableHint { get { return "#FFFFFF"; } }

            public string SectionHeaderText { get { return "#E5E5EA"; } }

            public string SectionHeaderBackground { get { return "#3B3B3B"; } }

            public string PrimaryForeColor { get { return "#FFFFFF"; } }

            public string QRIconColor { get { return "#9A9A9A"; } }
            
            public string GroupHeaderTextColor { get { return "#9A9A9A"; } }
            
            public string TopMenuBGColor { get { return "#222A34"; } }
        }

        /// <summary>
        /// Mirrors DarkThemeColors with the same fifteen members, and each of its fifteen values
        /// differs from the dark theme's. Colors that both themes share live in
        /// InvariantThemeColors instead.
        /// </summary>
        class LightThemeColors : InvariantThemeColors, IToolboxColors
        {
            public string Background { get { return "#FFFFFF"; } }
            public string TopMenuBackground { get { return "#2C2C2C"; } }
            public string Label { get { return "#5A5A5A"; } }
            public string SecondaryText { get { return "#7D7D7D"; } }
            public string SectionBackground { get { return "#CFDAE2"; } }
            public string Placeholder { get { return "#8E8E93"; } }

            public string SearchBarBackground { get { return "#505050"; } }

            /// <summary>
            /// This equals the dark theme's Background ("#29303A"), which is also
            /// InvariantThemeColors' DarkBackgroundColor.
            /// </summary>
            public string AdvancedSearchBackground { get { return "#29303A"; } }

            public string ExpandableHint { get { return "#E3E3E3"; } }

            public string SectionHeaderText { get { return "#292F3A"; } }

            public string SectionHeaderBackground { get { return "#E5E5EA"; } }

            public string PrimaryForeColor { get { return "#3B3B3B"; } }

            public string QRIconColor { get { return "#4A4A4A"; } }

            public string GroupHeaderTextColor { get { return "#4A4A4A"; } }

            public string TopMenuBGColor { get { return "#29303A"; } }
        }

        /// <summary>
        /// This class does not itself implement IToolboxColors; its public properties count as
        /// interface members only through the derived theme classes. A color belongs here only when
        /// both themes show the same value. Moving a color into a theme class means declaring it in
        /// both theme classes.
        /// </summary>
        class InvariantThemeColors
        {
            /// <summary>
            /// All values here share the theme values' form, '#' plus six hex digits, so every
            /// color the palette returns has that form whichever class supplies it.
            /// </summary>
            public string TopMenuForeground { get { return "#EFEFF4"; } }
            public string TextField { get { return "#000000"; } }
            public string Critical { get { return "#CF3135"; } }
            public string Warning { get { return "#FF8B03"; } }

            public string SearchBarText { get { return "#FFFFFF"; } }

            public string Active { get { return "#64A3D3"; } }
            public string Inactive { get { return "#D0D0D0"; } }
            public string AdvancedSearchForeground { get { return "#EDEDF2"; } }   

            /// <summary>
            /// Active, BlueIndicator and VehicleGraphicSelectedItem have the same value as this
            /// one, but each is its own literal, so changing one leaves the others as they are.
            /// </summary>
            public string BluetoothConnectedColor { get { return "#64A3D3"; } }
            
            public string BluetoothDisconnectedColor { get { return "#CF3135"; } }

            public string BottomNavigationBackgroundColor { get { return "#F8F8F8"; } }

            public string BottomNavigationDivider { get { return "#C8C7CC"; } }

            /// <summary>
            /// This value does not switch with the theme; both themes return "#3B3B3B".
            /// </summary>
            public string BottomNavigationDividerDark { get { return "#3B3B3B"; } }

            /// <summary>
            /// ErrorTextColor and ButtonColor share "#CA3030", which is a different literal from
            /// Critical's "#CF3135".
            /// </summary>
            public string ErrorTextColor { get { return "#CA3030"; } }

            public string ButtonColor { get { return "#CA3030"; } }

            public string BlueIndicator { get { return "#64A3D3"; } }

            public string DialogForeColor { get { return "#3B3B3B"; } }

            public string WarningTyreColor { get { return "#E46C0A"; } }

            public string GreenColor { get { return "#00801A"; } }

            public string ConfirmedTyreColor { get { return "#808080"; } }

            public string ActiveSelectionColor { get { return "#88BF1F"; } }

            public string SelectedTyreColor { get { return "#60A3d6"; } }

            public string YardCheckRemoveButtonColor { get { return "#CF3135"; } }

            public string VehicleGraphicSelectedItem { get { return "#64A3D3"; } }

            public string StandardButtonColor { get { return "#64A3d3"; } }

            /// <summary>
            /// This is fixed across themes, so it still gives "#29303A", the dark theme's
            /// Background, while the light theme is active.
            /// </summary>
            public string DarkBackgroundColor { get { return "#29303A"; } }
            
            public string LightTextColor { get { return "#3B3B3B"; } }
            
            public string NotMountedOrInspectedColor { get { return "#5A5A5A"; } }
            
            public string AlternatingRowBackground { get { return "#DEDEDE"; } }
            
            public string SectionHeaderTextColor { get { return "#585858"; } }
            
            public string WarningButtonColor { get { return "#FFCC00"; } }

            public string OnVehicleColor { get { return "#0097CE"; } }

            public string TemperatureCoolColor { get { return "#006DD9"; } }

            public string TemperatureHotColor { get { return "#9B0000"; } }

            public string TPMSActiveColor { get { return "#006EDD"; } }

            public string PredictiveTaskSelectedBackgroundColor { get { return "#E8E8E8"; } }

            public string TPMSRemoveBackgroundColor { get { return "#FF3B30"; } }
        }
    }
}
