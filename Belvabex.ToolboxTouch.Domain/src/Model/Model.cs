/*
 * Names one model under a maker, linked by MakerId, and declares a 100-character column for Name.
 */
using SQLite;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using Belvabex.ToolboxTouch.Domain.Validation;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class Model : ValidatableBindableBase 
    {
        public int Id { get; set; }
        [MaxLength(100)]
        public string Name { get; set; }
        public int MakerId { get; set; }
    }
}
