/*
 * Holds one damage group's selectable damages as a list that can be narrowed by a search text, and
 * raises change notifications when its own selection changes. The full damage collection passed to
 * the constructor is kept apart from the list's contents, which are rebuilt from it on each filter
 * call.
 */
using Belvabex.Common.App.Core.ViewModels.Selection.Models;
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.Selection.Models
{
    public class SelectableDamageGroup : List<SelectableDamage>, ISelectable, IHasDisplayText, System.ComponentModel.INotifyPropertyChanged
    {
        private bool isSelected;
        /// <summary>
        /// The unfiltered source for FilterDamages.
        /// </summary>
        private IEnumerable<SelectableDamage> allDamages;

        public SelectableDamageGroup(DamageGroup damageGroup, IEnumerable<SelectableDamage> collection) : base(collection)
        {
            DamageGroupId = damageGroup.DamageGroupId;
            allDamages = collection;
        }

        public byte? DamageGroupId { get; set; }

        /// <summary>
        /// A null id falls back to TyreExternalDamage. Otherwise the byte is cast straight to the
        /// enum.
        /// </summary>
        public DamageLocation DamageGroupName => DamageGroupId is null ? DamageLocation.TyreExternalDamage : (DamageLocation)DamageGroupId;

        public string DisplayText { get; }

        public string AdditionalText { get; }

        public int? Id { get; }

        public virtual bool IsSelected
        {
            get => isSelected;

            set
            {
                isSelected = value;
                // Raised on every set, even when the value is unchanged.
                NotifyPropertyChanged(nameof(IsSelected));
            }
        }

        public string ImagePlaceholder { get; set; }

        public void FilterDamages(string searchText)
        {
            // The list is cleared first, so each filter result replaces the previous one.
            Clear();
            if (string.IsNullOrEmpty(searchText))
            {
                AddRange(allDamages);
                return;
            }
            // Case-insensitive substring match: "tyre" keeps "Front tyre cut".
            var filtered = allDamages.Where(a => a.DisplayText.IndexOf(searchText, StringComparison.OrdinalIgnoreCase) >= 0);
            AddRange(filtered);
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged([CallerMemberName] string propertyName = "") => PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
    }
}
