/*
 * Declares what a codAccKindName repository offers: a key lookup, a free select with
 * caller-supplied clauses and parameters, and single-row insert, update and delete that return
 * affected-row counts. UpdateData takes the new model together with the model that holds the keys
 * from before the change.
 */
using System.Collections.Generic;
using codAccKindNameT.Domain;

namespace codAccKindNameT.Interface.Repository
{
    public interface IcodAccKindNameRepository
    {
        /// <summary>
        /// 依键(Keys)取得資料
        /// </summary>
        IEnumerable<codAccKindName> SelectData(codAccKindName pDataModel);

        /// <summary>
        /// 依查詢條件與排序方式取得資料
        /// </summary>
        IEnumerable<codAccKindName> SelectAnyData(string strSQL, string pWhere, string pORDER, object param);

        /// <summary>
        /// 新增一筆資料，傳回新增筆數
        /// </summary>
        int InsertData(codAccKindName pDataModel);

        /// <summary>
        /// 依修改前的键(Keys)修改一筆資料，傳回修改筆數
        /// </summary>
        int UpdateData(codAccKindName pDataModel, codAccKindName pDataModelOld);

        /// <summary>
        /// 刪除一筆資料，傳回刪除筆數
        /// </summary>
        int DeleteData(codAccKindName pDataModel);
    }
}
