/*
 * Lists modules for the split view, maps a module name to its startup type, and resets the
 * manager.
 */
using System;
using System.Collections.Generic;
using Belvabex.ToolboxTouch.App.Core.Models;

namespace Belvabex.ToolboxTouch.App.Core
{
    public interface IModuleManager
    {
        IEnumerable<Module> GetModulesForSplitView();

        Type GetModuleStartupType(string moduleName);

        void ResetModuleManager();
    }
}
