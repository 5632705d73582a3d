namespace welbeTra.Core.Units.Addresses.Services.Abstractions
{
    /// <summary>
    /// Patient address lookups; it has no members yet.
    /// </summary>
    public interface IPatientAddressCacheService
    {
    }
}
