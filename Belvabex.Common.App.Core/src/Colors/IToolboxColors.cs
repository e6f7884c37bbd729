/*
 * Declares the palette contract, with one read-only string per color role. ToolboxColors fulfils
 * it by forwarding to a theme it picks once, at construction. Every value the shown implementation
 * returns is a '#' followed by six hex digits.
 */
namespace Belvabex.Common.App.Core.Colors
{
    /// <summary>
    /// Adding a member here needs two more changes or the nested classes stop compiling against
    /// this interface: a forwarding property in ToolboxColors, and a value either in
    /// InvariantThemeColors or in both the light and the dark theme classes.
    /// </summary>
    public interface IToolboxColors
    {
        string Background { get; }

        string TopMenuBackground { get; }

        string TopMenuForeground { get; }

        string Label { get; }

        string TextField { get; }

        string Placeholder { get; }

        string SecondaryText { get; }

        string SectionBackground { get; }

        string Critical { get; }

        string Warning { get; }

        string SearchBarBackground { get; }

        string SearchBarText { get; }

        string Active { get; }

        string Inactive { get; }

        string AdvancedSearchForeground { get; }

        string AdvancedSearchBackground { get; }

        string BluetoothConnectedColor { get; }

        string BluetoothDisconnectedColor { get; }

        string ExpandableHint { get; }

        /// <summary>
        /// This is a separate member from SectionHeaderTextColor further down, and the shown themes
        /// give the two different values, so one cannot stand in for the other.
        /// </summary>
        string SectionHeaderText { get; }
        
        string SectionHeaderBackground { get; }

        string PrimaryForeColor { get; } 
        
        string BottomNavigationBackgroundColor { get; }

        string BottomNavigationDivider { get; }

        string BottomNavigationDividerDark { get; }        
        
        string QRIconColor { get; }

        string ErrorTextColor { get; }

        string ButtonColor { get; }

        string GroupHeaderTextColor { get; }

        string BlueIndicator { get; }

        string DialogForeColor { get; }

        /// <summary>
        /// This is a separate member from TopMenuBackground, and the shown implementation gives the
        /// two different values in both themes.
        /// </summary>
        string TopMenuBGColor { get; }

        string WarningTyreColor { get; }
        string GreenColor { get; }

        string ConfirmedTyreColor { get; }

        string ActiveSelectionColor { get; }

        string SelectedTyreColor { get; }

        string YardCheckRemoveButtonColor { get; }
        string VehicleGraphicSelectedItem { get; }
        string StandardButtonColor { get; }
        string WarningButtonColor { get; }

        string DarkBackgroundColor { get; }

        string LightTextColor { get; }

        string NotMountedOrInspectedColor { get; }

        string AlternatingRowBackground { get; }

        string SectionHeaderTextColor { get; }

        string OnVehicleColor { get; }

        string TemperatureCoolColor { get; }

        string TemperatureHotColor { get; }

        string TPMSActiveColor { get;  }

        string PredictiveTaskSelectedBackgroundColor { get; }

        string TPMSRemoveBackgroundColor { get; }

    }
}
