/*
 * Outcomes of loading a file, with None as 0, the default value.
 */
namespace BelriZa
{
    public enum FileError
    {
        None,
        /// <summary>
        /// 文件不存在
        /// </summary>
        FileNotExist,
        /// <summary>
        /// 文件版本不兼容
        /// </summary>
        FileVersionError,
        /// <summary>
        /// 文件内容错误
        /// </summary>
        FileDataError
    }
}
