/*
 * Declares sync entry points that return bare Tasks, plus a settable LoadingTextUpdated handler
 * that carries string text.
 */
using System;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.Services
{
    public interface IDownSyncService
    {
        EventHandler<string> LoadingTextUpdated { get; set; }

        Task SyncMasterDatas(bool IsForSettingsPage = false);
        Task SyncFleet(int fleetId);
        Task DownloadMasterAndFleetData();
        Task SyncMasterandTestInstructionsDatas();
    }
}
