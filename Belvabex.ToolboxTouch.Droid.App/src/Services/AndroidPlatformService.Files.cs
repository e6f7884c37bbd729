using System;
using System.IO;
using System.Threading.Tasks;

using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Domain.Exceptions;

namespace Belvabex.ToolboxTouch.Droid.App.Services
{
	public partial class AndroidPlatformService
	{
		/// <summary>Test tracked-tire photos live under Personal/images/testtrackedtire.</summary>
		static string TestTrackedTirePhotoFolder =>
			Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "images/testtrackedtire");

		/// <summary>Reads a text file bundled in the app's assets, e.g. ("legal", "terms.html").</summary>
		public async Task<string> GetPackagedFileAsync(string folderName, string fileName)
		{
			var assetName = string.IsNullOrEmpty(folderName) ? fileName : Path.Combine(folderName, fileName);
			using (var reader = new StreamReader(Android.App.Application.Context.Assets.Open(assetName)))
			{
				return await reader.ReadToEndAsync();
			}
		}

		/// <summary>
		/// The version published in the store; the device cannot look it up without the store, so
		/// it is unknown (null).
		/// </summary>
		public Task<string> GetAppStoreAppVersion() => Task.FromResult<string>(null);

		public bool IsFileExists(string filename) => !string.IsNullOrWhiteSpace(filename) && File.Exists(filename);

		/// <summary>Stores a downloaded test tracked-tire photo; an existing file is kept.</summary>
		public async Task SaveTestTrackedTirePhoto(byte[] imageData, string fileName)
		{
			if (string.IsNullOrWhiteSpace(fileName) || imageData == null)
				return;

			Directory.CreateDirectory(TestTrackedTirePhotoFolder);
			var path = Path.Combine(TestTrackedTirePhotoFolder, fileName);
			if (!File.Exists(path))
			{
				using (var fileStream = File.Create(path))
				{
					await fileStream.WriteAsync(imageData, 0, imageData.Length);
				}
			}
		}

		/// <summary>The stored photo's path, or an empty string when there is none.</summary>
		public string GetTestTrackedTirePhoto(string fileName)
		{
			if (string.IsNullOrWhiteSpace(fileName))
				return string.Empty;
			var path = Path.Combine(TestTrackedTirePhotoFolder, fileName);
			return File.Exists(path) ? path : string.Empty;
		}

		/// <summary>
		/// The Scannect scanner app exists only for iPhone; Android scans through the camera, so
		/// the app is never installed here.
		/// </summary>
		public Task<bool> ConnectScannect(QRScanRequestType requestType)
		{
			throw new ScannectNotInstalledException();
		}
	}
}
