/*
 * Picks between the privacy policy and the terms, numbered 0 and 1 by default.
 */
namespace Belvabex.Common.App.Core.Enums
{
    public enum LegalDocument
    {
        PrivacyPolicy,
        TermsAndConditions
    }
}
