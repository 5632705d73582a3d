/*
 * Activates the app by sending the code together with the platform's unique id. On success it
 * saves the returned token as the timeless token and sets the returned cabinet through the
 * internal permission service. On failure nothing is stored, and the API's error key is passed
 * back in a failed result.
 */
using System;
using System.Threading.Tasks;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Network.Rest.Abstractions;
using welbeTra.Core.PlatformAbstractions;
using welbeTra.Core.Units.Activation.Abstractions;
using welbeTra.Core.Units.Activation.Api.Abstractions;
using welbeTra.Core.Units.Permissions.Abstractions;

namespace welbeTra.Core.Units.Activation.Services
{
    public class ActivationService : IActivationService
    {
        private readonly IActivationApiService _activationApiService;
        private readonly ITimelessTokenService _timelessTokenService;
        private readonly IPlatformService _platformService;
        private readonly IInternalPermissionService _permissionService;
        
        public ActivationService(
            IActivationApiService activationApiService,
            ITimelessTokenService timelessTokenService,
            IPlatformService platformService,
            IInternalPermissionService permissionService) 
        {
            _activationApiService = activationApiService;
            _timelessTokenService = timelessTokenService;
            _platformService = platformService;
            _permissionService = permissionService;
        }



        public async Task<TryResult<string>> Activate(string activationCode)
        {
            string deviceId = _platformService.UniqueId;
            var actResult = await _activationApiService.Activation(activationCode, deviceId);

            // The API failed, so nothing is stored and its error key is passed back.
            if (!actResult.OperationSucceeded)
            {
                return TryResult.Create<string>(false, actResult.ErrorKey);
            }

            // The token is stored before the cabinet, so if SetCabinet throws, the token stays
            // saved.
            _timelessTokenService.TimelessToken = actResult.Result.Token;
            _permissionService.SetCabinet(actResult.Result.CabinetId);

            // The success result still carries whatever error key the API returned.
            return TryResult.Create<string>(true, actResult.ErrorKey);
        }
    }
}
