/*
 * Holds one setting, an incomplete-fleet-list percentage, with no key or table attributes.
 */
using Belvabex.ToolboxTouch.Domain.Validation;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class GlobalValue: ValidatableBindableBase
    {
        public int IncompleteFleetListPercentage { get; set; }     
      
    }
}
