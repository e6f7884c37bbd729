/*
 * Carries the setup for a two-stage selection screen: the first list of items, a callback that
 * loads the second list for whichever first item is picked, and the title used once the second
 * list appears. CreateDualSelect copies the first sequence into a new list and maps its optional
 * texts and flags onto the inherited BaseSelectionArgs properties. headerActionButton2Text goes
 * into SecondHeaderActionButtonText.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.Common.App.Core.ViewModels.Selection.Models;
using MvvmCross.Plugin.Visibility;

namespace Belvabex.Common.App.Core.ViewModels.Selection
{
    public class BaseDualSelectionArgs : BaseSelectionArgs
    {
        /// <summary>
        /// Receives the item picked from the first list and returns the items for the second list.
        /// BaseDualSelectionViewModel awaits it on each first-list pick.
        /// </summary>
        public Func<ISelectable, Task<IList<ISelectable>>> GetItemsForSecondListTask { get; set; }

        public string SecondTitle { get; set; }

        public static BaseDualSelectionArgs CreateDualSelect(
            IEnumerable<ISelectable> firstSelectionItems,
            Func<ISelectable, Task<IList<ISelectable>>> getItemsForSecondListTask,
            ISelectable currentSelection,
            string title,
            string secondTitle,
            string subtitle = null,
            string searchPlaceholder = null,
            bool isListHiddenUntilFiltered = false,
            bool shouldShowHeaderActionButton = false,
            bool shouldShowFooterActionButton = false,
            bool shouldShowDoneButton = true,
            string headerActionButtonText = null,
            string headerActionButton2Text = null,
            string footerActionButtonText = null,
            string imagePlaceholder = null)
        {
            // CanReturnHeaderButton and IsAllowLandscapeMode are not set here, so they keep their
            // defaults of null and false. A null firstSelectionItems throws from ToList before any
            // object is built.
            return new BaseDualSelectionArgs
            {
                AvailableItems = firstSelectionItems.ToList(),
                GetItemsForSecondListTask = getItemsForSecondListTask,
                CurrentSelection = currentSelection,
                Title = title,
                SecondTitle = secondTitle,
                Subtitle = subtitle,
                SearchPlaceholder = searchPlaceholder,
                IsListHiddenUntilFiltered = isListHiddenUntilFiltered,
                ShouldShowHeaderActionButton = shouldShowHeaderActionButton,
                ShouldShowFooterActionButton = shouldShowFooterActionButton,
                ShouldShowDoneButton = shouldShowDoneButton,
                HeaderActionButtonText = headerActionButtonText,
                SecondHeaderActionButtonText = headerActionButton2Text,
                FooterActionButtonText = footerActionButtonText,
                ImagePlaceholder = imagePlaceholder
            };
        }
    }
}
