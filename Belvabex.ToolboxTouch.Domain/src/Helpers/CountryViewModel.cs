/*
 * Display wrapper over a Country. Id and Name read through to the wrapped object on every access,
 * so later changes to it show up, and ImagePath builds a packaged-app flag image URI from the
 * name.
 */
using System;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.Domain.Helpers
{
    public class CountryViewModel
    {
        private readonly Country _country;

        public CountryViewModel(Country country)
        {
            if (country == null)
                throw new ArgumentNullException("country");

            this._country = country;
        }

        public int Id
        {
            get
            {
                return this._country.Id;
            }
        }

        public string Name
        {
            get
            {
                return this._country.Name;
            }
        }

        public string ImagePath
        {
            get
            {
                return String.Format("ms-appx:///Assets/Flags/{0}.gif", this._country.Name.Replace(" ", "_"));
            }
        }

        public int ItemPosition { get; set; }
    }
}
