using System;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Data.OleDb;
using System.Configuration.Assemblies;
using Lantero.Common.Model;
using NorneLio.Model;

namespace Lantero.DBAccess.IDAL
{
    /// <summary>
    /// Every member takes its profile by ref, so an implementation may replace the caller's
    /// SQLProfile or DataActionProfile object itself, not only change its fields.
    /// </summary>
    public interface IDataBase
    {
        #region 【查询】数据库操作
        /// <summary>
        /// 【查询】数据库操作
        /// </summary>
        /// <param name="sProfile"></param>
        /// <returns></returns>
        SqlDataReader QueryData(ref SQLProfile sProfile);
        #endregion

        #region 【查询】连接数据库并且返回DataReader
        /// <summary>
        /// 【查询】连接数据库并且返回DataReader
        /// </summary>        
        /// <param name="daProfile"></param>
        /// <returns></returns>
        SqlDataReader GetData(ref DataActionProfile daProfile);
        #endregion

        #region 【查询】查询并执行绑定操作
        /// <summary>
        /// 【查询】查询并执行绑定操作
        /// </summary>
        /// <param name="daProfile"></param>
        /// <returns></returns>
        SqlDataReader QueryDataAndBinding(ref DataActionProfile daProfile);
        #endregion

        #region 【插入】数据库操作
        /// <summary>
        /// 【插入】数据库操作
        /// </summary>
        /// <param name="sProfile"></param>
        void InsertData(ref SQLProfile sProfile);
        #endregion

        #region 【修改】连接数据库并且修改相关内容
        /// <summary>
        /// 【修改】连接数据库并且修改相关内容(返回:成功:0:失败:对应错误号)
        /// </summary>
        /// <param name="sProfile"></param>
        /// <returns></returns>
        String UpDataProc(ref SQLProfile sProfile);
        #endregion

        #region 【删除】数据库操作
        /// <summary>
        /// 【删除】数据库操作
        /// </summary>
        /// <param name="sProfile"></param>
        void DelData(ref SQLProfile sProfile);
        #endregion

        #region 【修改】数据库操作
        /// <summary>
        /// 【修改】数据库操作
        /// </summary>
        /// <param name="sProfile"></param>
        void UpData(ref SQLProfile sProfile);
        #endregion
    }
}
