/*
 * Thirteen speed letters with implicit values, running from E as 0 to T as 12.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
	public enum SpeedSymbol
	{
		E,
		F,
		G,
		J,
		K,
		L,
		M,
		N,
		P,
		Q,
		R,
		S,
		T
	}
}
