/*
 * Holds the options passed to a selection screen: the items, the current selection, display texts,
 * and flags for the header, footer and done buttons, filtering and landscape mode. Create builds
 * the options from any sequence of items, copying it into a new list. CreateForEnum builds items
 * from an enum type. Each member name is used as a resource key for the display text, and the
 * member's integer value becomes the Id. BaseDualSelectionArgs adds a second stage on top of these
 * properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.Common.App.Core.ViewModels.Selection.Models;
using MvvmCross;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;

namespace Belvabex.Common.App.Core.ViewModels.Selection
{
    public class BaseSelectionArgs
    {
        public IList<ISelectable> AvailableItems { get; set; }
        public ISelectable CurrentSelection { get; set; }
        public string Title { get; set; }
        public string Subtitle { get; set; }
        public string SearchPlaceholder { get; set; }
        public string HeaderActionButtonText { get; set; }
        public string SecondHeaderActionButtonText { get; set; }
        public string FooterActionButtonText { get; set; }
        public bool IsListHiddenUntilFiltered { get; set; }
        public bool ShouldShowHeaderActionButton { get; set; }
        public bool ShouldShowFooterActionButton { get; set; }
        public bool ShouldShowDoneButton { get; set; }
        public string ImagePlaceholder { get; set; }
        public Func<Task<bool>> CanReturnHeaderButton { get; set; }
        public bool IsAllowLandscapeMode { get; set; }

        /// <summary>
        /// By default only the done button is shown. A null availableItems throws from ToList.
        /// </summary>
        public static BaseSelectionArgs Create(IEnumerable<ISelectable> availableItems, ISelectable currentSelection, string title,
                                                string subtitle = null, string searchPlaceholder = null, bool isListHiddenUntilFiltered = false,
                                                bool shouldShowHeaderActionButton = false, bool shouldShowFooterActionButton = false, bool shouldShowDoneButton = true,
                                                string headerActionButtonText = null, string footerActionButtonText = null, string imagePlaceholder = null, Func<Task<bool>> canReturnHeaderButton = null, bool isAllowLandscapeMode = false)
        {
            return new BaseSelectionArgs()
            {
                AvailableItems = availableItems.ToList(),
                CurrentSelection = currentSelection,
                Title = title,
                Subtitle = subtitle,
                SearchPlaceholder = searchPlaceholder,
                IsListHiddenUntilFiltered = isListHiddenUntilFiltered,
                ShouldShowHeaderActionButton = shouldShowHeaderActionButton,
                ShouldShowFooterActionButton = shouldShowFooterActionButton,
                ShouldShowDoneButton = shouldShowDoneButton,
                HeaderActionButtonText = headerActionButtonText,
                FooterActionButtonText = footerActionButtonText,
                ImagePlaceholder = imagePlaceholder,
                CanReturnHeaderButton = canReturnHeaderButton,
                IsAllowLandscapeMode = isAllowLandscapeMode
            };
        }

        /// <summary>
        /// Only Title, Subtitle, the items and the current selection are set, so
        /// ShouldShowDoneButton stays false here, unlike the default of true in Create.
        /// </summary>
        public static BaseSelectionArgs CreateForEnum(Type enumToCreateSelectionFor, int currentSelection, string title, string subtitle = null)
        {
            // Accepts any type assignable to Enum. Passing typeof(Enum) itself gets past this
            // check, but Enum.GetNames then throws because it is not a concrete enum.
            if(!typeof(Enum).IsAssignableFrom(enumToCreateSelectionFor))
            {
                throw new ArgumentException("BaseSelectionArgs.CreateForEnum did not receive a proper type for an enum");
            }

            // The resource loader is resolved from the MvvmCross IoC container at call time, so
            // the container must be set up before this static method runs.
            var resourceLoader = Mvx.IoCProvider.Resolve<IResourceLoader>();
            var enumNames = Enum.GetNames(enumToCreateSelectionFor).Cast<object>();
            // Unboxing with Cast<int> works only for enums whose underlying type is int. For other
            // underlying types it throws InvalidCastException when the sequence is enumerated.
            var enumValues = Enum.GetValues(enumToCreateSelectionFor).Cast<int>();
            // GetNames and GetValues return entries in the same order, so Zip pairs each name with
            // its own value. For example, an enum { Low = 0, High = 1 } yields items with Ids 0
            // and 1, whose display texts are looked up under the keys "Low" and "High".
            var selectableItems = enumNames.Zip(enumValues, (name, value) => new { Name = name, Value = value })
                                            .Select(e => new Selectable
                                            {
                                                DisplayText = resourceLoader.GetString(e.Name.ToString()),
                                                Id = e.Value
                                            })
                                            .ToList<ISelectable>();

            return new BaseSelectionArgs()
            {
                AvailableItems = selectableItems,
                CurrentSelection = selectableItems.Cast<Selectable>().FirstOrDefault(s => s.Id == currentSelection),
                Title = title,
                Subtitle = subtitle
            };
        }
    }
}
