/*
 * Holds a file's type, name and raw bytes. The constructor sets empty strings and a zero-length
 * array, so no field starts out null.
 */
namespace welbeTra.Core.Common.Network.Rest.Models.File
{
    public class FileDTO
    {
        public string FileType;
        public string FileName;
        public byte[] FileData;

        public FileDTO()
        {
            FileType = string.Empty;
            FileName = string.Empty;
            FileData = new byte[0];
        }
    }
}
