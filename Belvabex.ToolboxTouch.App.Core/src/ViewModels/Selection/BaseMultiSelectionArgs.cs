/*
 * Builds the arguments for a multi-select list screen. A single static factory copies its
 * parameters into the inherited selection settings and adds the items that are already selected.
 */
using Belvabex.Common.App.Core.ViewModels.Selection;
using Belvabex.Common.App.Core.ViewModels.Selection.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.Selection
{
    public class BaseMultiSelectionArgs : BaseSelectionArgs
    {
        /// <summary>
        /// The constructor is private, so instances come only from CreateMultiSelect, which fills
        /// every settable property in one object initializer.
        /// </summary>
        private BaseMultiSelectionArgs()
        {
        }

        // Use subclass of Selectable to provide the necessary data for the type of item being displayed
        public IEnumerable<ISelectable> CurrentSelections { get; private set; }

        /// <summary>
        /// Only availableItems, currentSelections and title lack defaults. The Done button is shown
        /// unless shouldShowDoneButton is passed as false, while landscape mode, list hiding and
        /// both action buttons stay off by default.
        /// </summary>
        public static BaseMultiSelectionArgs CreateMultiSelect(
            IEnumerable<ISelectable> availableItems,
            IEnumerable<ISelectable> currentSelections,
            string title,
            string subtitle = null,
            string searchPlaceholder = null,
            bool isListHiddenUntilFiltered = false,
            bool shouldShowHeaderActionButton = false,
            bool shouldShowFooterActionButton = false,
            bool shouldShowDoneButton = true,
            string headerActionButtonText = null,
            string footerActionButtonText = null,
            string imagePlaceholder = null,
            Func<Task<bool>> canReturnHeaderButton = null,
            bool isAllowLandscapeMode = false)
        {
            // availableItems is materialized with ToList, so a null argument throws
            // ArgumentNullException and a lazy query runs once, here. currentSelections is stored
            // as the given enumerable and is only enumerated later, by whoever reads it.
            return new BaseMultiSelectionArgs
            {
                AvailableItems = availableItems.ToList(),
                CurrentSelections = currentSelections,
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
    }
}
