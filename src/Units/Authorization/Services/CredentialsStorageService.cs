using welbeTra.Core.PlatformAbstractions;
using welbeTra.Core.Units.Authorization.Abstractions;
using welbeTra.Core.Units.Authorization.Models;

namespace welbeTra.Core.Units.Authorization.Services
{
    /// <summary>
    /// Credentials storage service.
    /// </summary>
    public class CredentialsStorageService : ICredentialsStorageService, ICredentialsAccessService
    {
        /// <summary>
        /// The settings base service.
        /// </summary>
        private readonly ISettingsBaseService _settingsBaseService;
        
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="CredentialsStorageService"/> class.
        /// </summary>
        /// <param name="settingsBaseService">
        /// The settings base service.
        /// </param>
        public CredentialsStorageService(ISettingsBaseService settingsBaseService)
        {
            _settingsBaseService = settingsBaseService;
            // Restores whatever was saved under "Credentials" by an earlier session. After
            // ResetCredentials, that stored value is null.
            Credentials = _settingsBaseService.Get<Credentials>(null, "Credentials");
        }

        /// <summary>
        /// Sets the credentials.
        /// </summary>
        /// <param name="login">Login.</param>
        /// <param name="password">Password.</param>
        public void SetCredentials(string login, string password)
        {
            Credentials = new Credentials
            {
                Login = login,
                Password = password,
            };
            // Uses the same "Credentials" key as the constructor and ResetCredentials. Renaming
            // the key in one place would stop credentials from being restored.
            _settingsBaseService.Set(Credentials, "Credentials");
        }

        /// <summary>
        /// Resets the credentials.
        /// </summary>
        public void ResetCredentials()
        {
            // Clears both the in-memory value and the persisted entry, so the next construction
            // does not get the old login back.
            Credentials = null;
            _settingsBaseService.Set(Credentials, "Credentials");
        }

        /// <summary>
        /// Gets the credentials.
        /// </summary>
        /// <value>The credentials.</value>
        public Credentials Credentials { get; private set; }
    }
}
