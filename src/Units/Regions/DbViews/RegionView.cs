namespace welbeTra.Core.Units.Regions.DbViews
{
    /// <summary>
    /// Read model of a region for pickers: its id and Ukrainian name.
    /// </summary>
    public class RegionView
    {
        public string Id { get; set; }

        public string Name { get; set; }
    }
}
