/*
 * Reports on demand whether a timeless token, a non-default cabinet and stored credentials are
 * present, and passes app-data clearing on to the log-out service. Nothing is cached, so each
 * property reads the current value of its backing service every time it is called.
 */
using System.Threading.Tasks;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Network.Rest.Abstractions;
using welbeTra.Core.Units.Authorization.Abstractions;
using welbeTra.Core.Units.Permissions.Abstractions;

namespace welbeTra.Core.Common.Services
{
    public class ApplicationAccessService : IApplicationAccessService
    {
        private readonly ITimelessTokenService _timelessTokenService;
        private readonly IPermissionService _permissionService;
        private readonly ICredentialsAccessService _credentialsAccessService;
        private readonly ILogOutService _logOutService;


        public ApplicationAccessService(ITimelessTokenService timelessTokenService, IPermissionService permissionService, ICredentialsAccessService credentialsAccessService, ILogOutService logOutService)
        {
            _timelessTokenService = timelessTokenService;
            _permissionService = permissionService;
            _credentialsAccessService = credentialsAccessService;
            _logOutService = logOutService;
        }

        /// <summary>
        /// A null token and an empty token both count as no token.
        /// </summary>
        public bool HasTimelessToken => !string.IsNullOrEmpty(_timelessTokenService.TimelessToken);

        /// <summary>
        /// Cabinet.Default means no access profile has been set, for example before activation.
        /// </summary>
        public bool HasCabinet => _permissionService.Cabinet != Units.Permissions.Enums.Cabinet.Default;

        /// <summary>
        /// Only a null credentials object counts as missing; the object's contents are not
        /// inspected.
        /// </summary>
        public bool HasCredentials => _credentialsAccessService.Credentials != null;

        public Task ClearAppData()
        {
            // The log-out service's task is returned without awaiting it, so its exceptions reach
            // the caller when the caller awaits.
            return _logOutService.ClearAppData();
        }
    }
}
