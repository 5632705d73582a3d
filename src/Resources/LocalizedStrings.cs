namespace welbeTra.Core.Resources
{
    /// <summary>
    /// Keys of texts that screens show through AsyncAlertFromResources.
    /// </summary>
    public static class LocalizedStrings
    {
        public const string FetchOrderError = nameof(FetchOrderError);
        public const string CityNotSelectedText = nameof(CityNotSelectedText);
        public const string ChooseDepartmentErrorText = nameof(ChooseDepartmentErrorText);
        public const string CalloutNotSelectedString = nameof(CalloutNotSelectedString);
    }
}
