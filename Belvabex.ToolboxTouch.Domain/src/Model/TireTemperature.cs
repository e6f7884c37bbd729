/*
 * Cool is 0 and Hot is 1, each with a resource code for display.
 */
using Belvabex.ToolboxTouch.Domain.Attributes;

namespace Belvabex.ToolboxTouch.Domain.Model
{
	public enum TireTemperature
	{
		[Description(ResourceCode = "Cool")]
		Cool,

		[Description(ResourceCode = "Hot")]
		Hot
}
}
