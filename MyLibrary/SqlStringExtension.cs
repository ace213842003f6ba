using System;

namespace MyLibrary
{
    /// <summary>
    /// 組合 SQL 敘述的字串擴充方法
    /// </summary>
    public static class SqlStringExtension
    {
        #region Method

        /// <summary>
        /// 替換 SELECT 的欄位、加上查詢條件、替換排序方式
        /// </summary>
        /// <param name="pSQL">SELECT 敘述</param>
        /// <param name="pSELECT">欄位(取代 *)</param>
        /// <param name="pWHERE">查詢條件(AND ...)</param>
        /// <param name="pORDER">排序方式(取代 ORDER BY 之後)</param>
        /// <returns>SQL 敘述</returns>
        public static string SelectExtension(this string pSQL, string pSELECT, string pWHERE, string pORDER)
        {
            if (!string.IsNullOrEmpty(pSELECT))
            {
                // When pSELECT is given, pSQL must contain '*'; only the first one is replaced.
                int index = pSQL.IndexOf('*');
                pSQL = pSQL.Substring(0, index) + pSELECT + pSQL.Substring(index + 1);
            }
            // This index is found before ORDER BY is replaced and is reused for WHERE. The
            // replacement keeps everything before it, so it still points at ORDER BY. Either
            // option needs an ORDER BY in pSQL.
            int orderIndex = pSQL.LastIndexOf("ORDER BY", StringComparison.OrdinalIgnoreCase);
            if (!string.IsNullOrEmpty(pORDER))
            {
                // All text after ORDER BY is dropped. For example, "ORDER BY A.accKind" with
                // pORDER "A.accKindName DESC" becomes "ORDER BY A.accKindName DESC".
                pSQL = pSQL.Substring(0, orderIndex) + "ORDER BY " + pORDER + Environment.NewLine;
            }
            if (!string.IsNullOrEmpty(pWHERE))
            {
                // Inserted just before ORDER BY, after "WHERE 1 = 1", so pWHERE must start with
                // AND.
                pSQL = pSQL.Insert(orderIndex, pWHERE + Environment.NewLine);
            }
            return pSQL;
        }

        /// <summary>
        /// 在 DELETE 敘述後加上查詢條件
        /// </summary>
        /// <param name="pSQL">DELETE 敘述</param>
        /// <param name="pWHERE">查詢條件(AND ...)</param>
        /// <returns>SQL 敘述</returns>
        public static string DeleteSqlExtension(this string pSQL, string pWHERE)
        {
            return string.IsNullOrEmpty(pWHERE) ? pSQL : pSQL + pWHERE + Environment.NewLine;
        }

        /// <summary>
        /// 替換 UPDATE 的 SET 欄位、在敘述後加上查詢條件
        /// </summary>
        /// <param name="pSQL">UPDATE 敘述</param>
        /// <param name="pSET">SET 欄位(取代 SET 與 FROM 之間)</param>
        /// <param name="pWHERE">查詢條件(AND ...)</param>
        /// <returns>SQL 敘述</returns>
        public static string UpdateSqlExtension(this string pSQL, string pSET, string pWHERE)
        {
            if (!string.IsNullOrEmpty(pSET))
            {
                // Keeps SET and the text from the first FROM after it; the list between them is
                // replaced by pSET.
                int setIndex = pSQL.IndexOf("SET", StringComparison.OrdinalIgnoreCase) + "SET".Length;
                int fromIndex = pSQL.IndexOf("FROM", setIndex, StringComparison.OrdinalIgnoreCase);
                pSQL = pSQL.Substring(0, setIndex) + " " + pSET + Environment.NewLine + "    " + pSQL.Substring(fromIndex);
            }
            return pSQL.DeleteSqlExtension(pWHERE);
        }

        #endregion Method
    }
}
