/*
 * Declares user API calls wrapped in TryApiResult: fetches by updated timestamp or by id list,
 * both returning GetUsersResponse, plus add and edit of a User.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.Users.DTO;
using welbeTra.Core.Units.Users.Models;

namespace welbeTra.Core.Units.Users.API.Abstractions
{
    public interface IUsersApiService
    {
        Task<TryApiResult<GetUsersResponse>> GetUsers(long updatedTimestamp);
        Task<TryApiResult<GetUsersResponse>> GetUser(List<string> ids);
        Task<TryApiResult<AddEditUserResponse>> AddUser(User userData);
        Task<TryApiResult<AddEditUserResponse>> EditUser(User userData);
    }
}
