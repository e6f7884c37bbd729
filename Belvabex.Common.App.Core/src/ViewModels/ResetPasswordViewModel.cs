/*
 * Collects a new password and its confirmation, validates both, then submits them for the current
 * user through the account service. Initialize registers the validation rules, and the reset
 * command runs all of them first, stopping if any fail. A successful change closes the page and
 * returns a ResetPasswordArgs result to the caller, while a null result from the service leaves
 * the page open. The requirements text shown to the user is assembled from localized strings.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace Belvabex.Common.App.Core.ViewModels
{
    /// <summary>
    /// Carries no data; it serves as both the navigation parameter and result type, and a non-null
    /// result on close signals success.
    /// </summary>
    public class ResetPasswordArgs
    {
    }

    public class ResetPasswordViewModel : BaseViewModel, IMvxViewModel<ResetPasswordArgs, ResetPasswordArgs>
    {
        #region Constants

        /// <summary>
        /// Lookaheads require at least one uppercase letter, one lowercase letter, one digit and
        /// one symbol from the listed class, with a total length of 8 to 16. For example,
        /// "Abcdef1!" passes, while "abcdef1!" fails because it has no uppercase letter.
        /// </summary>
        private const string ValidPasswordPattern = @"^(?=.*[A-Z])(?=.*[a-z])(?=.*\d)(?=.*[@#$%^&*\-_+=\[\]{}|\:',.?\/`~()!]).{8,16}$";

        #endregion

        #region Fields

        private readonly IAccountService accountService;
        private readonly IMvxNavigationService navigationService;
        private ResetPasswordArgs resetPasswordArgs;
        private string newPassword;
        private string confirmPassword;

        #endregion

        #region Constructor

        public ResetPasswordViewModel(IAccountService accountService,
                                      IMvxNavigationService navigationService,
                                      IResourceLoader resourceLoader)
        {
            this.accountService = accountService;
            this.navigationService = navigationService;
            this.ResourceLoader = resourceLoader;
            this.ResetPasswordCommand = new MvxAsyncCommand(this.ResetPasswordCommandAsync);
        }

        #endregion

        #region Properties

        public MvxAsyncCommand ResetPasswordCommand { get; private set; }

        public string NewPassword
        {
            get => this.newPassword;
            set => this.SetProperty(ref this.newPassword, value);
        }

        public string ConfirmPassword
        {
            get => this.confirmPassword;
            set => this.SetProperty(ref this.confirmPassword, value);
        }

        public string NewPasswordHintText => this.ResourceLoader.GetString("NewPassword");

        public string ConfirmPasswordHintText => this.ResourceLoader.GetString("ConfirmPassword");

        /// <summary>
        /// Rebuilt on every read, so it reflects the current resource strings.
        /// </summary>
        public string PasswordComplexText => this.GetPasswordComplexString();

        /// <summary>
        /// The null-conditional call makes a missing resource yield null instead of throwing.
        /// </summary>
        public string ResetButtonText => this.ResourceLoader.GetString("ResetPassword")?.ToUpper();


        #endregion

        #region IMvxViewModel implementation

        public void Prepare(ResetPasswordArgs parameter)
        {
            this.resetPasswordArgs = parameter;
        }

        public override async Task Initialize()
        {
            await base.Initialize();
            this.ConfigureValidationRules();
        }

        #endregion

        #region Private methods

        private string GetPasswordComplexString()
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.Append(this.ResourceLoader.GetString("PasswordLength"));
            stringBuilder.Append(Environment.NewLine);
            stringBuilder.Append(this.ResourceLoader.GetString("PasswordMustHave"));
            stringBuilder.Append(Environment.NewLine);
            stringBuilder.Append("\t").Append($"- {this.ResourceLoader.GetString("PasswordLowerCase")}");
            stringBuilder.Append(Environment.NewLine);
            stringBuilder.Append("\t").Append($"- {this.ResourceLoader.GetString("PasswordUpperCase")}");
            stringBuilder.Append(Environment.NewLine);
            stringBuilder.Append("\t").Append($"- {this.ResourceLoader.GetString("PasswordDigitOnly")}");
            stringBuilder.Append(Environment.NewLine);
            // The doubled braces in the interpolated string print as literal { and }, and the
            // escaped backslash prints as a single one.
            stringBuilder.Append("\t").Append($"- {this.ResourceLoader.GetString("PasswordSymbols")} @ # $ % ^ & * - _ + = [ ] {{ }} | \\ : ' , . ? / ` ~ ( ) ; !");

            return stringBuilder.ToString();
        }

        private async Task ResetPasswordCommandAsync()
        {
            // Relies on the rules added during Initialize; without them no field would ever report
            // errors.
            this.ValidateAllProperties();
            if (this.HasErrors)
            {
                return;
            }

            this.IsLoading = true;
            var changePasswordData = new ChangePassword
            {
                UserName = this.accountService.CurrentUser.UserName,
                Password = this.NewPassword,
                ConfirmPassword = this.ConfirmPassword,
            };

            var changePasswordResult = await this.accountService.ChangePassword(changePasswordData);

            this.IsLoading = false;
            // A null result counts as failure: the page stays open and this method shows no
            // message.
            if (changePasswordResult is null)
            {
                return;
            }

            // Returning a fresh args instance as the close result tells the awaiting caller that
            // the change succeeded.
            await this.navigationService.Close(this, new ResetPasswordArgs());
        }

        private void ConfigureValidationRules()
        {
            var mandatoryFieldsMessage = this.ResourceLoader.GetString("Message_FS_Required");
            var lengthMessage = this.ResourceLoader.GetString("PasswordLength");
            var confirmPasswordMismatchMessage = this.ResourceLoader.GetString("ConfirmPwdMismatch");
            var passwordRequirementsNotMetMessage = this.ResourceLoader.GetString("PasswordRequirementsNotMet");

            // Password fields should not be empty
            this.Validator.AddRequiredRule(() => this.NewPassword, mandatoryFieldsMessage);
            this.Validator.AddRequiredRule(() => this.ConfirmPassword, mandatoryFieldsMessage);

            // Password fields should contains from minimum to maximum characters of length, uppercase of length, lowercase of length, and special symbols
            this.Validator.AddValidationRule(() => this.NewPassword, () => this.ValidatePasswordComplexity(this.NewPassword), passwordRequirementsNotMetMessage);
            // The confirmation rule also checks complexity, so a weak confirmation reports the
            // mismatch message even when it equals the new password.
            this.Validator.AddValidationRule(() => this.ConfirmPassword, this.ValidateConfirmPassword, confirmPasswordMismatchMessage);
        }

        /// <summary>
        /// Returns false if the confirmation fails complexity; otherwise it requires an exact,
        /// case-sensitive match, and a null NewPassword also gives false.
        /// </summary>
        private bool ValidateConfirmPassword()
        {
            if (!this.ValidatePasswordComplexity(this.ConfirmPassword))
            {
                return false;
            }

            // Check if the new password and confirmation password are the same.
            return this.NewPassword?.Equals(this.ConfirmPassword, StringComparison.Ordinal) == true;
        }

        /// <summary>
        /// The null or empty check short-circuits first, so Regex.Match is never called with null
        /// input.
        /// </summary>
        private bool ValidatePasswordComplexity(string password)
        {
            return !string.IsNullOrEmpty(password) && Regex.Match(password, ValidPasswordPattern).Success;
        }

        #endregion
    }
}
