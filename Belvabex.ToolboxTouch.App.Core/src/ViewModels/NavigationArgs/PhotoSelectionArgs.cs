/*
 * Options for the photo selection page, created only through two factories that differ solely in
 * IsReadOnly. All setters are private, so the values are fixed once the object is built. The
 * select-photo option and landscape mode both default to off.
 */
namespace Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs
{
    public class PhotoSelectionArgs
    {
        /// <summary>
        /// Private, so callers must choose editable or read-only explicitly through one of the
        /// factories.
        /// </summary>
        private PhotoSelectionArgs()
        {
        }

        public string Title { get; private set; }
        public string ExistingImagePath { get; private set; }
        public bool IsReadOnly { get; private set; }
        public bool ShowSelectPhotoOption {get; private set; }

        public bool IsAllowLandscapeMode { get; private set; }

        public static PhotoSelectionArgs CreateEditable(string title, string imagePath, bool showSelectPhotoOption = false, bool isAllowLandscapeMode = false)
        {
            return new PhotoSelectionArgs
            {
                Title = title,
                ExistingImagePath = imagePath,
                IsReadOnly = false,
                ShowSelectPhotoOption = showSelectPhotoOption,
                IsAllowLandscapeMode = isAllowLandscapeMode
            };
        }

        /// <summary>
        /// Same as CreateEditable but with IsReadOnly set to true; ShowSelectPhotoOption is still
        /// taken from the argument, not forced off.
        /// </summary>
        public static PhotoSelectionArgs CreateReadOnly(string title, string imagePath, bool showSelectPhotoOption = false, bool isAllowLandscapeMode = false)
        {
            return new PhotoSelectionArgs
            {
                Title = title,
                ExistingImagePath = imagePath,
                IsReadOnly = true,
                ShowSelectPhotoOption = showSelectPhotoOption,
                IsAllowLandscapeMode = isAllowLandscapeMode
            };
        }
    }
}
