// Stands in for MvvmCross 5 (not the real library): the language binder views bind to as
// TextSource. Written from the callers in src/.
using MvvmCross.Platform;

namespace MvvmCross.Localization
{
    /// <summary>
    /// Looks texts up; the host registers one that forwards to the core's translator.
    /// </summary>
    public interface IMvxTextProvider
    {
        string GetText(string namespaceKey, string typeKey, string name);
    }

    public interface IMvxLanguageBinder
    {
        string GetText(string entryKey);
    }

    /// <summary>
    /// Scopes lookups by its keys and asks the registered IMvxTextProvider on every call.
    /// </summary>
    public class MvxLanguageBinder : IMvxLanguageBinder
    {
        private readonly string _namespaceKey;
        private readonly string _typeKey;

        public MvxLanguageBinder(string namespaceKey, string typeKey)
        {
            _namespaceKey = namespaceKey;
            _typeKey = typeKey;
        }

        public string GetText(string entryKey)
            => Mvx.Resolve<IMvxTextProvider>().GetText(_namespaceKey, _typeKey, entryKey);
    }
}
