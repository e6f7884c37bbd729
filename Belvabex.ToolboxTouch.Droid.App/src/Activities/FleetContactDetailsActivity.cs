/*
 * Shows and edits one fleet contact's details and photo for a FleetContactDetailsPageViewModel.
 * OnCreate wires the delete button, the browse button and the toolbar, then defers the title, the
 * camera button and the stored picture to the view model's onLoaded event. A photo comes from the
 * camera, written to a GUID-named file, or from an image chooser. OnActivityResult tells the two
 * apart by request code, shows the image and hands its file path to the view model through
 * SetPhoto. The static _file carries the camera's target file from TakeAPicture to
 * OnActivityResult.
 */
using System;
using System.IO;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using Belvabex.ToolboxTouch.App.Core.ViewModels;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Droid.App.Utilities;
using MvvmCross.Platforms.Android.Views;
using Plugin.Media.Abstractions;

namespace Belvabex.ToolboxTouch.Droid.App.Activities
{
	/// <summary>
	/// Fleet contact details page.
	/// </summary>
	[Activity(Label = "", Theme = "@style/Light", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, LaunchMode = LaunchMode.SingleTop, ScreenOrientation = ScreenOrientation.Portrait)]
	public class FleetContactDetailsActivity : MvvmCross.Platforms.Android.Views.MvxActivity<FleetContactDetailsPageViewModel>
	{
		const int PICK_IMAGE_REQ_CODE = 1000;
		const int CAMERA_REQ_CODE = 2000;
		const int PERMISSIONS_REQUEST_CAMERA = 1;
		const int PERMISSIONS_REQUEST_CAMERA_WRITE_EXTERNAL_STORAGE = 0;

		/// <summary>
		/// Set by TakeAPicture just before the camera starts and read back in OnActivityResult to
		/// find the captured photo; being static, it is shared by every instance of this activity.
		/// </summary>
		public static Java.IO.File _file;

		ImageButton btnCamera, btnDelete, btnBrowse;
		ImageView imgView;


		// ---------------------------------- CALLBACKS ------------------------------------


		/// <summary>
		/// Called when [create].
		/// </summary>
		/// <param name="savedInstanceState">Metadata.</param>
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			// Select ApplicationTheme
			if (ApplicationHelper.SelectedTheme == ApplicationHelper.ApplicationTheme.Light)
				SetTheme(Resource.Style.Light);
			else
				SetTheme(Resource.Style.Dark);

			SetContentView(Resource.Layout.FleetContactDetailsLayout);
			btnDelete = FindViewById<ImageButton>(Resource.Id.btnDelete);
			btnBrowse = FindViewById<ImageButton>(Resource.Id.btnBrowse);
			imgView = FindViewById<ImageView>(Resource.Id.imageView);
			btnDelete.Click += BtnDelete_Click;
			btnBrowse.Click += BtnBrowse_Click;

			var _toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
			var toolbarTitle = FindViewById<TextView>(Resource.Id.toolbar_title);
			SetSupportActionBar(_toolbar);
			_toolbar.SetNavigationIcon(Resource.Drawable.ic_arrow_back_red_24dp);
			
			// These steps wait for onLoaded because the title and the picture come from
			// ViewModel.FleetContact; an empty ContactFullName shows the localized "AddContact"
			// text instead.
			ViewModel.onLoaded += delegate
			{
				if (!string.IsNullOrEmpty(ViewModel.FleetContact.ContactFullName))
				{
					toolbarTitle.Text = ViewModel.FleetContact.ContactFullName;
				}
				else
				{
					toolbarTitle.Text = ViewModel["AddContact"];
				}

				// The camera button gets its click handler only when camera permission is already
				// granted and some app handles image capture; no permission is requested here, so
				// otherwise tapping it does nothing.
				if (ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.Camera) == Permission.Granted
					&& this.IsThereAnAppToTakePictures())
				{
					CreateDirectoryForPictures();
					btnCamera = FindViewById<ImageButton>(Resource.Id.btnCamera);
					imgView = FindViewById<ImageView>(Resource.Id.imageView);
					btnCamera.Click += TakeAPicture;
				}

				// Reading the stored picture file needs storage permission; without it the image
				// view stays as laid out.
				if (ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.ReadExternalStorage) == Permission.Granted)
				{
					LoadPicture();
				}
			};
		}

		/// <summary>
		/// Left empty so the hardware back key does nothing; leaving goes through the toolbar home
		/// item, which runs GoBackCommand.
		/// </summary>
		public override void OnBackPressed()
		{
		}

		/// <summary>
		/// Hides the keyboard.
		/// </summary>
		/// <returns>The touch event.</returns>
		/// <param name="ev">Ev.</param>
		public override bool DispatchTouchEvent(MotionEvent ev)
		{
			// Any touch clears focus from the focused view and hides the soft keyboard, then the
			// touch is still dispatched normally by the base call.
			View view = CurrentFocus;
			if (view != null)
			{
				view.ClearFocus();
				InputMethodManager imm = (InputMethodManager)view.Context.GetSystemService(Context.InputMethodService);
				imm.HideSoftInputFromWindow(view.WindowToken, 0);
			}

			return base.DispatchTouchEvent(ev);
		}

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
			MenuInflater.Inflate(Resource.Menu.SettingsMenu, menu);
			return base.OnCreateOptionsMenu(menu);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Home runs GoBackCommand and the save item runs SaveFleetContactCommand; both still
            // fall through to the base handler.
            switch (item.ItemId)
            {
				case Android.Resource.Id.Home:
					ViewModel.GoBackCommand.Execute();
					break;
				case Resource.Id.Action_SaveFleetContact:
					ViewModel.SaveFleetContactCommand.Execute();
					break;

            }
			return base.OnOptionsItemSelected(item);
		}

        private void BtnDelete_Click(object sender, EventArgs e)
        {
            ViewModel.RemovePhoto();
        }

        /// <summary>
        /// Lets the user select a picture from the device through a chooser, if reading external storage is permitted.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnBrowse_Click(object sender, EventArgs e)
        {
			if (ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.ReadExternalStorage) == Permission.Granted)
			{
				Intent = new Intent();
				Intent.SetType("image/*");
				Intent.SetAction(Intent.ActionGetContent);
				StartActivityForResult(Intent.CreateChooser(Intent, "Select Picture"), PICK_IMAGE_REQ_CODE);
			}
		}

		private Java.IO.File CreateDirectoryForPictures()
		{
			// Uses the app-specific external Pictures folder with a "fleetContacts" subfolder,
			// created with any missing parents on first use; TakeAPicture puts new photos here.
			var dir = GetExternalFilesDir(Android.OS.Environment.DirectoryPictures);
			var file = new Java.IO.File(dir, "fleetContacts");
			if (!file.Exists())
			{
				file.Mkdirs();
			}

			return file;
		}

		bool IsThereAnAppToTakePictures()
		{
			Intent intent = new Intent(Android.Provider.MediaStore.ActionImageCapture);
			var availableActivities = PackageManager.QueryIntentActivities(intent, PackageInfoFlags.MatchDefaultOnly);
			// MatchDefaultOnly limits the query to activities that accept implicit intents; a null
			// or empty result means no capture app.
			return availableActivities != null && availableActivities.Count > 0;
		}

        private void LoadPicture()
        {
            // A null picture path or a file that no longer exists leaves the image view unchanged.
            if (null != ViewModel.FleetContact.ContactPicture)
            {
                // pick image selected from directory
                using (var file = new Java.IO.File(ViewModel.FleetContact.ContactPicture))
                {
                    if (file.Exists())
                    {
                        Bitmap bmp = BitmapFactory.DecodeFile(file.AbsolutePath);
                        imgView.SetImageBitmap(bmp);
                    }
                }
            }
        }

        private void TakeAPicture(object sender, EventArgs eventArgs)
        {
            Intent intent = new Intent(Android.Provider.MediaStore.ActionImageCapture);
            if (intent.ResolveActivity(PackageManager) != null)
            {
                // Installs a VM policy built from an empty builder, replacing any StrictMode VM
                // policy set earlier for the process.
                Android.OS.StrictMode.VmPolicy.Builder builder = new Android.OS.StrictMode.VmPolicy.Builder();
                Android.OS.StrictMode.SetVmPolicy(builder.Build());
                // A fresh GUID per capture gives each photo its own name, such as
                // "Image_<guid>.jpg", so earlier photos are not overwritten.
                _file = new Java.IO.File(CreateDirectoryForPictures(), string.Format("Image_{0}.jpg", Guid.NewGuid()));
                // The camera app receives a content URI from the "<package>.fileprovider"
                // authority rather than a file path, together with read permission on it.
                var uri = FileProvider.GetUriForFile(this, this.ApplicationInfo.PackageName + ".fileprovider", _file);
                intent.PutExtra(MediaStore.ExtraOutput, uri);
                intent.AddFlags(ActivityFlags.GrantReadUriPermission);
                StartActivityForResult(intent, CAMERA_REQ_CODE);
            }
        }

		// You can choose a image from your gallery also by startActivityForResult method
		protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
			// Camera branch: broadcasts a media scan so the new file appears in the media store,
			// decodes it scaled to the screen's pixel size, frees the previous bitmap and stores
			// the file path, which for this file URI is _file's absolute path.
			if (requestCode == CAMERA_REQ_CODE && resultCode == Result.Ok)
			{
				// scale image
				Intent mediaScanIntent = new Intent("android.intent.action.MEDIA_SCANNER_SCAN_FILE");
				Android.Net.Uri uri = Android.Net.Uri.FromFile(_file);
				mediaScanIntent.SetData(uri);
				this.SendBroadcast(mediaScanIntent);

				int height = Resources.DisplayMetrics.HeightPixels;
				int width = Resources.DisplayMetrics.WidthPixels;
				using (Bitmap bitmap = BitmapHelpers.LoadAndResizeBitmap(uri.Path, width, height))
				{
					if (imgView != null)
					{
						BitmapHelpers.RecycleBitmap(imgView);
					}

					imgView.SetImageBitmap(bitmap);


					// commit picture
					ViewModel.SetPhoto(uri.Path);
                }
			}
			else if (requestCode == PICK_IMAGE_REQ_CODE && resultCode == Result.Ok)
            {
                if (null != data)
                {
					Intent mediaScanIntent = new Intent("android.intent.action.MEDIA_SCANNER_SCAN_FILE");
					Android.Net.Uri uri = data.Data;

					// get the path of selected image
					string filePath = GetRealPathFromURI(uri);
					// GetRealPathFromURI yields an empty string when the query fails, so the
					// document-ID lookup in GetFilePath is tried next.
					if (null == filePath || filePath == "")
					{
						filePath = this.GetFilePath(uri);
					}

                    // The preview loads straight from the URI, while the view model gets the path;
                    // that path is still "" if both lookups failed.
                    imgView.SetImageURI(uri);
					ViewModel.SetPhoto(filePath);

				}
            }
        }

		private string GetFilePath(Android.Net.Uri uri)
        {
			string fullFilePath = "";

			// Get id from uri
			if (!Android.Provider.DocumentsContract.IsDocumentUri(this, uri))
				return fullFilePath;
			// Non-document URIs return "" before this point.
			string id = Android.Provider.DocumentsContract.GetDocumentId((Android.Net.Uri)uri);
			// parse filepath from image id
			string[] idParts = id.Split(':');
			// Expects a document ID of the form "type:id", e.g. "image:42" gives "42"; an ID
			// without ':' yields "".
			if (idParts.Length < 2)
				return fullFilePath;
			var imageId = idParts[1];
			// Looks up the external images table for the row whose _ID equals the extracted id and
			// reads only its data column, which holds the file path.
			string[] projections = { Android.Provider.MediaStore.Images.Media.InterfaceConsts.Data };
			string selection = Android.Provider.MediaStore.Images.Media.InterfaceConsts.Id + "=?";
			using (var imageCursor = ContentResolver.Query(
				Android.Provider.MediaStore.Images.Media.ExternalContentUri,
				projections,
				selection,
				new string[] { imageId },
				null))
			{
				int dataIndex = imageCursor.GetColumnIndex(projections[0]);
				// No matching row leaves the result as "".
				if (imageCursor.MoveToFirst())
				{
					fullFilePath = imageCursor.GetString(dataIndex);
				}
			}

			return fullFilePath;
		}



		private string GetRealPathFromURI(Android.Net.Uri contentURI)
        {
			string filePath = string.Empty;
			try
			{

				// Queries the URI itself for all columns; a null cursor falls back to the URI's
				// path, otherwise the "_data" column of the first row is read. Any exception is
				// swallowed, leaving whatever path was set so far, typically empty.
				using (var cursor = ContentResolver.Query(contentURI, null, null, null, null))
				{
					if (cursor == null) filePath = contentURI.Path;
					else
					{
						cursor.MoveToFirst();

						int idx = cursor.GetColumnIndex("_data");
						filePath = cursor.GetString(idx);
						cursor.Close();
					}
				}
			}
			catch(Exception)
            {

            }

			return filePath;
		}
	}
}
