namespace Belvabex.Common.App.Core.Models.Dialog
{
    /// <summary>
    /// Plain row of a single-choice dialog.
    /// </summary>
    public class SingleChoiceDialogItem : ISingleChoiceDialogItem
    {
        public int Id { get; set; }
        public string FirstLine { get; set; }
        public string SecoundLine { get; set; }
        public bool IsChecked { get; set; }
    }
}
