/*
 * Asynchronous clean-up of users, data, old documents and the database.
 */
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Authorization.Abstractions
{
	public interface IDataCleanService
	{
		Task DeleteUsers();
		Task CleanData();
		Task CleanOldDocuments();
		Task CleanDB();
	}
}
