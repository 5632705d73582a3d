/*
 * Saves bytes as a typed file with a default name, saves temp files yielding a string, and deletes
 * by path.
 */
using System.Threading.Tasks;
using welbeTra.Core.Units.Reports.Enums;

namespace welbeTra.Core.PlatformAbstractions
{
	public interface ISaveFileService
	{
		void SaveFile(byte[] data, FileTypeEnum fileType, string defaultFileName);
		Task<string> SaveTempFile(byte[] data);
        void DeleteFile(string path);
	}
}
