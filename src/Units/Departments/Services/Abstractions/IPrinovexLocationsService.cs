/*
 * Exposes a list of PrinovexLocation items as a property, alongside an async sync method that
 * returns a bool.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Units.Departments.Models;

namespace welbeTra.Core.Units.Departments.Services.Abstractions
{
    public interface IPrinovexLocationsService
    {
        /// <summary>
        /// Синхронизированы ли данные "Prinovex"
        /// </summary>
        Task<bool> SyncPrinovexLocations();

        List<PrinovexLocation> PrinovexLocations { get; }
    }
}
