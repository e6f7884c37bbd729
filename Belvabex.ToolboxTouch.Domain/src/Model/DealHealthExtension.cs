/*
 * Reads the ColorAttribute attached to a DealHealth enum member and returns its color string.
 */
using System;
using System.Linq;
using System.Reflection;
using Belvabex.ToolboxTouch.Domain.Attributes;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public static class DealHealthExtension
    {
        public static string GetColor(this DealHealth dealHealth)
        {
            string strColor = null;
            // Finds the declared field whose name matches the value's ToString text, then collects
            // its ColorAttribute entries.
            var fieldData = dealHealth.GetType().GetTypeInfo().GetDeclaredField(dealHealth.ToString()).GetCustomAttributes(typeof(ColorAttribute), false);
            // Only the first ColorAttribute found is read; a member without one throws
            // ArgumentException instead of returning null.
            if (fieldData.Any())
            {
                strColor = ((ColorAttribute)fieldData.First()).Color;
            }
            else
            {
                throw new ArgumentException(String.Format("There is no color data for Deal Health : {0}", dealHealth));
            }
            return strColor;
        }        
    }
}
