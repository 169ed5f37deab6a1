/*
 * Maps numeric error codes to message text, with an initialization step and a bulk update from a
 * non-generic SortedList.
 */
using System.Collections.Generic;
using System.Collections;


namespace BelriZa.Command
{
    public interface IErrorCode
    {
        /// <summary>
        /// 根据错误代码，获取错误信息
        /// </summary>
        /// <param name="nErrorCode">错误代码</param>
        /// <returns>错误信息</returns>
        string GetError(int nErrorCode);

        /// <summary>
        /// 初始化错误代码
        /// </summary>
        void InitErrorCode();


        void Update(SortedList errList);

    }
}
