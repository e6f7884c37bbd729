/*
 * Plain data holder for one module entry: active flag, caption, name, startup view model type,
 * color name and image, with no logic beyond storing each value.
 */
using System;

namespace Belvabex.ToolboxTouch.App.Core.Models
{
    public class Module
    {
        public bool IsActive { get; set; }

        public string Caption { get; set; }

        private string _colorName;

        public string ModuleName { get; set; }

        public Type StartupViewModelType { get; set; }

        public string ColorName
        {
            get { return _colorName; }
            set { _colorName = value; }
        }
        public string DisplayedImage { get; set; }
    }
}
