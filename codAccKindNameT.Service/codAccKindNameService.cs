/*
 * Provides create, edit, delete and query operations for account-kind records, sitting between
 * callers that work with codAccKindNameDTO and a repository that works with codAccKindName
 * entities, with AutoMapper converting between the two. Writes run inside a TransactionScope. The
 * validation scope opened by CheckDataBeforeSave joins that ambient transaction, so a validation
 * exception prevents the outer scope from completing. Paged searches build a filter string from a
 * key/value dictionary and check the requested ordering against entity properties before handing
 * both to the repository. The single repository field is set once in the constructor and shared by
 * every method.
 */
using codAccKindNameT.Domain;
using codAccKindNameT.Domain.DTOs;
using codAccKindNameT.Interface.Repository;
using codAccKindNameT.Interface.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Transactions;
using AutoMapper;

namespace codAccKindNameT.Service
{
    /// <summary>
    /// Implements IcodAccKindNameService. All data access goes through the injected repository, and
    /// the static AutoMapper Mapper does every DTO/entity conversion.
    /// </summary>
    public class codAccKindNameService : IcodAccKindNameService
    {
        #region Property

        /// <summary>
        /// Assigned only in the constructor. It is used by every read and write method below.
        /// </summary>
        private IcodAccKindNameRepository _codAccKindNameRepository;

        #endregion

        #region Interface Override

        //建構子
        public codAccKindNameService(IcodAccKindNameRepository codAccKindNameRepository)
        {
            #region Repository

            // The repository is stored as given, with no null check, so a null here only fails at
            // the first data call.
            _codAccKindNameRepository = codAccKindNameRepository;

            #endregion
        }

        /// <summary>
        /// 新增一筆資料
        /// </summary>
        /// <param name="pDataModel">資料模組</param>
        /// <returns>新增筆數</returns>
        public int NewData(codAccKindNameDTO pDataModel)
        {
            //開啟交易(Transactions)
            using (var txScope = new TransactionScope())
            {
                // Stays 0 when pDataModel is null, because the insert is skipped but the scope
                // still completes.
                int result = 0;
                try
                {
                    // Validation runs first, so an invalid DTO throws before anything is mapped or
                    // inserted.
                    if (pDataModel != null)
                    {
                        #region 储存前的资料防呆

                        //储存前的资料防呆
                        CheckDataBeforeSave(pDataModel);


                        #endregion

                        #region 区域变数宣告

                        //区域变数宣告
                        var codAccKindNameInsert = Mapper.Map<codAccKindName>(pDataModel);

                        #endregion

                        #region 新增资料

                        //新增会计科目类型主档资料
                        result += this._codAccKindNameRepository.InsertData(codAccKindNameInsert);


                        #endregion

                        #region 储存后的资料防呆

                        //储存后的资料防呆
                        CheckDataAfterSave(pDataModel);


                        #endregion
                    }
                    //完成交易
                    txScope.Complete();
                }
                catch (Exception)
                {
                    // Rethrowing leaves the scope without Complete, so disposing it rolls back the
                    // insert.
                    throw;
                }

                // Returns the count reported by InsertData, normally 1 for one row.
                return result;
            }
        }

        /// <summary>
        /// 修改一筆資料
        /// </summary>
        /// <param name="pDataModel">資料模組</param>
        /// <param name="paccKindOld">修改前的键(Keys)</param>
        /// <returns></returns>
        public int EditData(codAccKindNameDTO pDataModel,string paccKindOld)
        {
            //開啟交易(Transactions)
            using (var txScope = new TransactionScope())
            {
                // Stays 0 if pDataModel is null or no row matches paccKindOld, and the transaction
                // still completes with nothing changed.
                int result = 0;
                try
                {
                    // The old key is required because it alone locates the existing row, and the
                    // DTO may carry a different accKind.
                    if (string.IsNullOrEmpty(paccKindOld))
                    {
                        throw new ArgumentNullException("paccKindOld");
                    }
                    // Loads the current row by the old key and takes only the first match.
                    var codAccKindNameOld = this._codAccKindNameRepository.SelectData
                        (
                            new codAccKindName
                            {
						                            accKind = paccKindOld
                            }
                        ).FirstOrDefault();

                    // Both the incoming data and an existing row are needed before anything is
                    // validated or written.
                    if (pDataModel != null && codAccKindNameOld != null)
                    {
                        #region 储存前的资料防呆

                        //储存前的资料防呆
                        CheckDataBeforeSave(pDataModel);


                        #endregion

                        #region 区域变数宣告

                        //區域變數宣告

                        Mapper.Map(pDataModel, codAccKindNameOld);

                        #endregion

                        #region 修改资料

                        //修改会计科目类型主档资料
                        result += this._codAccKindNameRepository.UpdateData(codAccKindNameOld, new codAccKindName { accKind = paccKindOld });

                        #endregion

                        #region 储存后的资料防呆

                        //储存后的资料防呆
                        CheckDataAfterSave(pDataModel);

                        #endregion
                    }
                    //交易完成
                    txScope.Complete();
                }
                catch (Exception)
                {
                    // Any repository or validation exception leaves the scope incomplete, so the
                    // update is rolled back.
                    throw;
                }

                // Returns the row count from UpdateData. The entity passed to it holds the DTO's
                // values after mapping, and the old key is passed as a separate object.
                return result;
            }
        }


        #endregion Interface override

        #region private Function 

        /// <summary>
        /// 儲存前的檢查資料
        /// </summary>
        /// <param name="pDataModel">資料模組</param>
        public void CheckDataBeforeSave(codAccKindNameDTO pDataModel)
        {
            // With default options this scope joins the caller's ambient transaction, so a throw
            // here also aborts the outer scope in NewData or EditData.
            using (var txScope = new TransactionScope())
            {
                try
                {
                    // Errors accumulate in one message, one per line, each prefixed by its number.
                    // An empty accKind gives a message starting with "1. ".
                    string strErrorMsg = string.Empty;
                    // Counts up with each failed check so that the messages are numbered in order.
                    int errorNumber = 1;
				    					if (string.IsNullOrEmpty(pDataModel.accKind))
					{
                        strErrorMsg += (!string.IsNullOrEmpty(strErrorMsg) ? Environment.NewLine : string.Empty) + string.Format("{0}. accKind不得為空！"
						        						,errorNumber.ToString());
                        errorNumber += 1;
					}

                    // Any collected error aborts the save with a plain Exception that carries
                    // every message.
                    if (!string.IsNullOrEmpty(strErrorMsg))
                    {
                        throw new Exception(strErrorMsg);
                    }

                    // Reached only when every check passed.
                    txScope.Complete();
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// 儲存后的檢查資料
        /// </summary>
        /// <param name="pDataModel">資料模組</param>
        public void CheckDataAfterSave(codAccKindNameDTO pDataModel)
        {
        }

        /// <summary>
        /// 依查詢條件，取得顯示資料
        /// </summary>
        /// <param name="pSearchValue">查詢條件的Dictionary</param>
        /// <param name="pORDER">排序方式</param>
        /// <param name="pPageIndex">第幾頁</param>
        /// <param name="pPageSize">每頁幾筆</param>
        /// <param name="pTotalCount">資料總筆數 OutPut</param>
        /// <returns>IEnumerable<codAccKindNameDTO>類型資料</returns>
        public IEnumerable<codAccKindNameDTO> SelectDataWithSearchByPage(Dictionary<string, string> pSearchValue, string pORDER, int pPageIndex, int pPageSize, out int pTotalCount)
        {
            // Without search values the filter is an empty string, so every row qualifies.
            string strFilterSQL = GetSearchFilterSQL(pSearchValue);


            // The ordering is validated before the query is issued. An invalid pORDER throws
            // ArgumentException and no data is read.
            var result = this._codAccKindNameRepository.SelectAnyData(strSQL: "", pWhere: strFilterSQL, pORDER: GetOrderSQL(pORDER), param: null);

            // Counts all matching rows before paging, so callers can compute page totals.
            pTotalCount = result.Count();
            // pPageIndex is zero-based. With a page size of 10, index 0 returns rows 1–10 and
            // index 2 skips 20 and returns rows 21–30.
            result = result.Skip(pPageIndex * pPageSize).Take(pPageSize); // ref : http://technet.microsoft.com/zh-tw/library/bb386921.aspx (參考)

            // Maps only the rows on the requested page to DTOs.
            return AutoMapper.Mapper.Map<IEnumerable<codAccKindNameDTO>>(result);

        }

        /// <summary>
        /// 依查詢條件，取得顯示資料
        /// </summary>
        /// <param name="pSearchValue">查詢條件的Dictionary</param>
        /// <param name="pPageIndex">第幾頁</param>
        /// <param name="pPageSize">每頁幾筆</param>
        /// <param name="pTotalCount">資料總筆數 OutPut</param>
        /// <returns>IEnumerable<codAccKindNameDTO>類型資料</returns>
        public IEnumerable<codAccKindNameDTO> SelectDataWithSearchByPage(Dictionary<string, string> pSearchValue, int pPageIndex, int pPageSize, out int pTotalCount)
        {

            // The default ordering uses the alias A, the same alias the filter clauses use, and it
            // passes the column check in GetOrderSQL.
            return this.SelectDataWithSearchByPage(pSearchValue, "A.accKind  DESC", pPageIndex, pPageSize, out pTotalCount);
        }

        /// <summary>
        /// 取得查詢條件
        /// </summary>
        /// <param name="pSearchValue">查詢條件的Dictionary</param>
        /// <returns>字串型態的查詢條件(filter)</returns>
        private string GetSearchFilterSQL(Dictionary<string, string> pSearchValue)
        {
            #region 查詢條件
            // Each clause starts with AND and ends with a newline, so clauses can be chained
            // without tracking which one comes first.
            string strFilterSQL = "";
            string SearchKey = "";
            #region 一般的條件查詢
            // A null or empty dictionary yields an empty filter. Keys other than the five checked
            // below are ignored.
            if (pSearchValue != null && pSearchValue.Count > 0)
            {
				
				// The same pattern repeats for each searchable column: a present, non-empty value
				// adds a substring LIKE match.
				SearchKey = "accKind";
                if (pSearchValue.ContainsKey(SearchKey) && !string.IsNullOrEmpty(pSearchValue[SearchKey]))
                {
                    // For the value O'K this appends AND A.accKind LIKE '%O''K%' after
                    // EscapeSqlLiteral doubles the quote.
                    strFilterSQL += "AND A.accKind LIKE '%" + EscapeSqlLiteral(pSearchValue[SearchKey]) + "%' " + Environment.NewLine;
                }
				
				// The account-kind name search is a substring match as well.
				SearchKey = "accKindName";
                if (pSearchValue.ContainsKey(SearchKey) && !string.IsNullOrEmpty(pSearchValue[SearchKey]))
                {
                    strFilterSQL += "AND A.accKindName LIKE '%" + EscapeSqlLiteral(pSearchValue[SearchKey]) + "%' " + Environment.NewLine;
                }
				
				// The date value is matched as text with LIKE, so a partial date string can match.
				SearchKey = "ackCreateDate";
                if (pSearchValue.ContainsKey(SearchKey) && !string.IsNullOrEmpty(pSearchValue[SearchKey]))
                {
                    strFilterSQL += "AND A.ackCreateDate LIKE '%" + EscapeSqlLiteral(pSearchValue[SearchKey]) + "%' " + Environment.NewLine;
                }
				
				// The stop flag also goes through LIKE, so any value containing the given text
				// matches.
				SearchKey = "ackStopFlag";
                if (pSearchValue.ContainsKey(SearchKey) && !string.IsNullOrEmpty(pSearchValue[SearchKey]))
                {
                    strFilterSQL += "AND A.ackStopFlag LIKE '%" + EscapeSqlLiteral(pSearchValue[SearchKey]) + "%' " + Environment.NewLine;
                }
				
				// The stop date is matched as text, the same way as the create date.
				SearchKey = "ackStopDate";
                if (pSearchValue.ContainsKey(SearchKey) && !string.IsNullOrEmpty(pSearchValue[SearchKey]))
                {
                    strFilterSQL += "AND A.ackStopDate LIKE '%" + EscapeSqlLiteral(pSearchValue[SearchKey]) + "%' " + Environment.NewLine;
                }
				
            }
            #endregion
            #endregion
            // Clauses appear in this fixed column order, whatever the dictionary order.
            return strFilterSQL;
        }

        /// <summary>
        /// 將字串中的單引號跳脫，避免 SQL 字串被截斷
        /// </summary>
        /// <param name="pValue">查詢值</param>
        /// <returns>可安全放入 SQL 字串常值的值</returns>
        private static string EscapeSqlLiteral(string pValue)
        {
            // Only single quotes are changed, each doubled. Null passes through unchanged.
            return pValue == null ? pValue : pValue.Replace("'", "''");
        }

        /// <summary>
        /// 檢查排序方式只包含資料欄位與 ASC/DESC
        /// </summary>
        /// <param name="pORDER">排序方式</param>
        /// <returns>排序方式</returns>
        private static string GetOrderSQL(string pORDER)
        {
            // A null or blank ordering is returned unchanged and not checked.
            if (string.IsNullOrWhiteSpace(pORDER))
            {
                return pORDER;
            }
            // Each comma-separated term must be a column, optionally followed by a direction. A
            // trailing comma produces an empty term that fails the count check.
            foreach (var item in pORDER.Split(','))
            {
                // Splits on spaces, tabs and line breaks. For "A.accKindName desc" this gives two
                // parts.
                var parts = item.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                // Terms with more than two words, such as "accKind DESC x", are rejected.
                if (parts.Length < 1 || parts.Length > 2)
                {
                    throw new ArgumentException("pORDER");
                }
                // Strips the alias prefix case-insensitively, so both "A.accKind" and "a.accKind"
                // are checked as accKind.
                var column = parts[0].StartsWith("A.", StringComparison.OrdinalIgnoreCase) ? parts[0].Substring(2) : parts[0];
                // The column must name a public instance property of codAccKindName, compared
                // without regard to case. Any other word throws.
                if (typeof(codAccKindName).GetProperty(column, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase) == null)
                {
                    throw new ArgumentException("pORDER");
                }
                // The direction may only be ASC or DESC in any case. A word such as "ASC;" is
                // rejected.
                if (parts.Length == 2
                    && !string.Equals(parts[1], "ASC", StringComparison.OrdinalIgnoreCase)
                    && !string.Equals(parts[1], "DESC", StringComparison.OrdinalIgnoreCase))
                {
                    throw new ArgumentException("pORDER");
                }
            }
            // Returns the original string unchanged once every term has passed.
            return pORDER;
        }

        /// <summary>
        /// 列出所有資料
        /// </summary>
        /// <returns>IEnumerable<codAccKindNameDTO>类型资料</returns>
        public IEnumerable<codAccKindNameDTO> SelectAllData()
        {
            // Empty SQL, filter and order strings with null parameters request every row, which is
            // then mapped to DTOs.
            var result = Mapper.Map<IEnumerable<codAccKindNameDTO>>(this._codAccKindNameRepository.SelectAnyData("", "", "", null));
            return result;
        }

        /// <summary>
        /// 依键(Keys)列出某筆資料
        /// </summary>
        /// <returns>IEnumerable<codAccKindNameDTO>类型资料</returns>
        public IEnumerable<codAccKindNameDTO> SelectDataByKeys(string paccKind)
        {
						// The key is checked before any repository call, so null or empty input
						// throws ArgumentNullException.
						if (string.IsNullOrEmpty(paccKind))
			{
				throw new ArgumentNullException("paccKind");
			}
						
            // Looks up rows by key and returns the mapped sequence, which is empty when nothing
            // matches.
            var result = Mapper.Map<IEnumerable<codAccKindNameDTO>>
                            (
                                this._codAccKindNameRepository.SelectData
                                    (
                                        new codAccKindName
                                        {
						                                                            accKind = paccKind
                                        }
                                    )
                            );
            // The result is a sequence, not a single DTO, so callers must handle zero or more
            // items.
            return result;
        }

        /// <summary>
        /// 依键(Keys)删除某筆資料
        /// </summary>
        /// <param name="paccKind"></param>
        /// <returns>刪除筆數</returns>
        public int DeleteDataByKeys(string paccKind)
        {
						// Validation happens before the transaction opens, so bad input never
						// starts a scope.
						if (string.IsNullOrEmpty(paccKind))
			{
				throw new ArgumentNullException("paccKind");
			}
						// The delete runs in its own scope, or joins a caller's ambient
						// transaction if one exists.
						using (var txScope = new TransactionScope())
            {
                // If DeleteData throws, the 0 here is never returned, because the exception is
                // rethrown.
                int result = 0;
                try
                {
                    // Deletes by key alone. The returned count is 0 when no row has this accKind.
                    result = this._codAccKindNameRepository.DeleteData
                                (
                                    new codAccKindName
                                    {
					                                                    accKind = paccKind
                                    }
                                );
                    // Only a successful delete reaches Complete, so a failure rolls back.
                    txScope.Complete();
                }
                catch (Exception)
                {
                    // Rethrows as-is, so the caller sees the original exception.
                    throw;
                }

                // Returns the number of rows the repository reported as deleted.
                return result;
            }
        }


        #endregion private Function
    }
}
