using System.IO;

namespace Belvabex.ToolboxTouch.Droid.App.Helper
{
	public static class StreamExtensions
	{
		/// <summary>Reads the stream from its current position to the end.</summary>
		public static byte[] ReadAllBytes(this Stream stream)
		{
			using (var memory = new MemoryStream())
			{
				stream.CopyTo(memory);
				return memory.ToArray();
			}
		}
	}
}
