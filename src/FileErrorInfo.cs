/*
 * Pairs a file name with the FileError recorded for it.
 */
namespace BelriZa
{
    public class FileErrorInfo
    {
        public FileErrorInfo(string fileName, FileError fileError)
        {
            this.FileName = fileName;
            this.FileError = fileError;
        }

        public string FileName
        {
            get;set;
        }

        public FileError FileError
        {
            get;set;
        }
    }
}
