/*
 * One row of a single-choice list: an Id, two lines of text, and whether the row is checked.
 */
namespace Belvabex.Common.App.Core.Models.Dialog
{
    public interface ISingleChoiceDialogItem
    {
        int Id { get; set; }
        string FirstLine { get; set; }
        string SecoundLine { get; set; }
        bool IsChecked { get; set; }
    }
}
