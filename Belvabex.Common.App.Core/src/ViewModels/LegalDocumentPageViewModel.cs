/*
 * Shows either the privacy policy or the terms and conditions, chosen by the value passed to
 * Prepare, which Initialize reads afterwards. Initialize sets the title, asks the account service
 * for the matching URL, appends the user's language as a query string and publishes the result
 * through SourceUrl. Any failure along the way is tracked, shown to the user and ends with the
 * page closing itself. IsLoading stays true while the URL is being fetched.
 */
using System;
using System.Threading.Tasks;
using Belvabex.Common.App.Core.Enums;
using Belvabex.Common.App.Core.Utilities;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace Belvabex.Common.App.Core.ViewModels
{
    public class LegalDocumentPageViewModel : BaseViewModel, IMvxViewModel<LegalDocument>
    {
        #region Fields

        private readonly IAccountService accountService;
        private readonly IAnalyticsService analyticsService;
        private readonly IMvxNavigationService navigationService;
        private readonly IDialogManager dialogManager;
        /// <summary>
        /// Written by Prepare and read by Initialize, so the document kind must be supplied before
        /// initialization runs.
        /// </summary>
        private LegalDocument documentType;
        private string sourceUrl;

        #endregion

        #region Constructor.

        public LegalDocumentPageViewModel(IResourceLoader resourceLoader,
                                          IAccountService accountService,
                                          IAnalyticsService analyticsService,
                                          IMvxNavigationService navigationService,
                                          IDialogManager dialogManager)
        {
            this.ResourceLoader = resourceLoader;
            this.accountService = accountService;
            this.analyticsService = analyticsService;
            this.navigationService = navigationService;
            this.dialogManager = dialogManager;
            this.GoBackCommand = new MvxAsyncCommand(this.GoBack);
        }

        #endregion

        #region Properties

        public string SourceUrl
        {
            get => this.sourceUrl;
            private set => this.SetProperty(ref this.sourceUrl, value);
        }

        /// <summary>
        /// Built from the current user's culture, e.g. a French culture gives "?lang=fr", which is
        /// appended directly after the fetched URL.
        /// </summary>
        private string DocumentQueryString => $"?lang={this.accountService.CurrentUserCultureInfo.TwoLetterISOLanguageName}";

        #endregion

        #region IMvxViewModel implementation

        public void Prepare(LegalDocument documentType)
        {
            base.Prepare();
            this.documentType = documentType;
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            bool isAnyErrors = false;
            try
            {
                this.IsLoading = true;
                // Anything other than PrivacyPolicy falls through to the terms and conditions
                // title and URL.
                this.Title = this.documentType == LegalDocument.PrivacyPolicy ? this["lblPrivacyPolicy"] : this["lblTermAndCondition"];

                var documentUrl = this.documentType == LegalDocument.PrivacyPolicy ?
                                  await this.accountService.GetPrivacyPolicyUrl() :
                                  await this.accountService.GetTermsAndConditionsUrl();

                // A null or blank URL is turned into an exception so it takes the same tracking,
                // message and close path as a failed service call.
                if (string.IsNullOrWhiteSpace(documentUrl))
                {
                    throw new Exception($"{this.Title} Source URL not received properly");
                }

                this.SourceUrl = documentUrl + this.DocumentQueryString;
            }
            catch (Exception ex)
            {
                isAnyErrors = true;
                this.analyticsService.TrackError(ex, null);
            }
            finally
            {
                this.IsLoading = false;
            }

            // The dialog and navigation run after the finally block, so the loading indicator is
            // already cleared when the error message appears.
            if (isAnyErrors)
            {
                await this.dialogManager.ShowMessageAsync(this["ErrorOccurred"], this.Title);
                await this.GoBack();
            }
        }

        #endregion

        #region Private methods.

        /// <summary>
        /// Shared by GoBackCommand and by the error path in Initialize.
        /// </summary>
        private async Task GoBack()
        {
            await this.navigationService.Close(this);
        }

        #endregion
    }
}
