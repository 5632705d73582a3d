namespace welbeTra.Core.Units.Orders.Enums
{
	/// <summary>
	/// Состояние загрузки прединалитики
	/// </summary>
    public enum PreanalyticsLoadingState
    {
		/// <summary>
		/// Не загружены
		/// </summary>
		NotLoaded,

		/// <summary>
		/// Загружаются
		/// </summary>
		Loading,

		/// <summary>
		/// Загружены
		/// </summary>
		Loaded,

        /// <summary>
        /// Error
        /// </summary>
        Error
    }
}
