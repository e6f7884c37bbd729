/*
 * Holds whether master data has been downloaded, plus the list of master records kept as one
 * string.
 */
using Belvabex.ToolboxTouch.Domain.Validation;
using SQLite;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class InitialMasterDownload : ValidatableBindableBase

    {
        public bool IsMasterDataDownloaded { get; set; } 
        public string MasterRecordList { get; set; }
    }
}
