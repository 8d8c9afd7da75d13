/*
 * Declares one method returning a list of string lists.
 */
using System.Collections.Generic;

namespace Lantero.DBAccess.IDAL
{
    /// <summary>
    /// 获得字段列表
    /// </summary>
    public interface IVO
    {
        List<List<string>> ColumnsVO();
    }
}
