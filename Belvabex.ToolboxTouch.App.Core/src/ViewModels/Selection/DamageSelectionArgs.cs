/*
 * Carries a damage picker's inputs. Create resolves the selectable factory from the MvvmCross IoC
 * container and builds each damage group. It keeps only results of type SelectableDamageGroup, so
 * other results are dropped. It then picks the current selection by matching Id across the damages
 * of all kept groups.
 */
using System.Collections.Generic;
using System.Linq;
using Belvabex.Common.App.Core.ViewModels.Selection;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Selection.Models;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.Selection
{
    public class DamageSelectionArgs
    {
        public IList<SelectableDamageGroup> AvailableItems { get; set; }

        public SelectableDamage CurrentSelection { get; set; }

        public string Title { get; set; }

        public string SearchPlaceholder { get; set; }

        public static DamageSelectionArgs Create(
            IEnumerable<DamageGroup> availableItems,
            Damage currentSelection,
            string title,
            string searchPlaceholder = null)
        {
            var selectableObjectFactory = MvvmCross.Mvx.IoCProvider.Resolve<ISelectableObjectFactory>();

            var damageGroups = availableItems
                .Select(x => selectableObjectFactory.Build(x))
                .OfType<SelectableDamageGroup>()
                .ToList();

            return new DamageSelectionArgs
            {
                AvailableItems = damageGroups,
                CurrentSelection = damageGroups.SelectMany(item => item)
                    .FirstOrDefault(damage => damage.Id == currentSelection?.Id),
                Title = title,
                SearchPlaceholder = searchPlaceholder
            };
        }
    }
}
