// Stand-in for MvvmCross's localization namespace (MvvmCross.Localization), which callers only import:
// the text-provider interface it is known by.
namespace MvvmCross.Localization
{
    public interface IMvxTextProvider
    {
        string GetText(string namespaceKey, string typeKey, string name);
    }
}
