/*
 * Contract for bindable objects whose validation can be switched on or off, with errors held in a
 * BindableValidator and changes raised through ErrorsChanged. Errors are read as a read-only map
 * from string keys to read-only string lists, and SetAllErrors replaces them with such a map.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Belvabex.ToolboxTouch.Domain.Validation
{
    public interface IValidatableBindableBase
    {
        bool IsValidationEnabled { get; set; }

        BindableValidator Errors { get; }

        event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        ReadOnlyDictionary<string, ReadOnlyCollection<string>> GetAllErrors();

        bool ValidateProperties();

        void SetAllErrors(IDictionary<string, ReadOnlyCollection<string>> entityErrors);
    }
}
