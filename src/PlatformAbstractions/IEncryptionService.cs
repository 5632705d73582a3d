/*
 * Encrypts and decrypts strings with a caller-supplied password.
 */
namespace welbeTra.Core.PlatformAbstractions
{
	public interface IEncryptionService
	{
		string DecryptData(string text, string password);
		string EncryptData(string text, string password);
	}
}
