/*
 * Gives a subclass create, read, update and delete for one table over ADO.NET: the subclass
 * supplies the SQL text through five abstract methods, and the public methods pair that text with
 * parameters taken by reflection from a model object. Every public call goes through
 * CreateCommand, which turns each public property of the argument into a parameter named
 * @Property, or @PropertyOld for the old model in updates. Execute or Query then opens the one
 * shared connection, runs the command and closes the connection in a finally block. Query maps
 * each result column onto the T property of the same name, converting the value to that property's
 * type.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;

namespace Core.Repository
{
    /// <summary>
    /// 以 ADO.NET 存取一個資料表的 Repository 基底
    /// </summary>
    /// <typeparam name="T">資料模組</typeparam>
    public abstract class GenericADORepository<T> where T : new()
    {
        #region Property

        /// <summary>
        /// One connection is shared by all calls. Execute and Query open it on entry and close it
        /// in finally, so it stays closed between calls and calls must not overlap.
        /// </summary>
        private DbConnection _connection;

        #endregion

        #region Constructor

        public GenericADORepository(String pConnectionString, String pProviderName)
        {
            // GetFactory looks up the provider by its invariant name, so the name must be
            // registered beforehand. The example and the tests register System.Data.SqlClient
            // before they build a repository.
            _connection = DbProviderFactories.GetFactory(pProviderName).CreateConnection();
            _connection.ConnectionString = pConnectionString;
        }

        #endregion Constructor

        #region SQL

        /// <summary>
        /// Text for a key lookup. SelectData binds the model's properties to it as @-parameters.
        /// </summary>
        protected abstract string SelectSQL();

        /// <summary>
        /// Receives the select list, the where text and the order text from SelectAnyData,
        /// unchanged.
        /// </summary>
        protected abstract string SelectAnySQL(string pSELECT, string pWHERE, string pORDER);

        protected abstract string InsertSQL();

        protected abstract string DeleteSQL(string pWHERE);

        /// <summary>
        /// UpdateData and DeleteData pass only empty strings to these two methods, so the text must
        /// pick its rows through the bound parameters alone.
        /// </summary>
        protected abstract string UpdateSQL(string pSET, string pWHERE);

        #endregion SQL

        #region Method

        /// <summary>
        /// 依键(Keys)取得資料
        /// </summary>
        public IEnumerable<T> SelectData(T pDataModel)
        {
            return Query(SelectSQL(), pDataModel);
        }

        /// <summary>
        /// 依查詢條件與排序方式取得資料
        /// </summary>
        public IEnumerable<T> SelectAnyData(string strSQL, string pWhere, string pORDER, object param)
        {
            return Query(SelectAnySQL(strSQL, pWhere, pORDER), param);
        }

        /// <summary>
        /// 新增一筆資料，傳回新增筆數
        /// </summary>
        public int InsertData(T pDataModel)
        {
            return Execute(InsertSQL(), pDataModel);
        }

        /// <summary>
        /// 依修改前的键(Keys)修改一筆資料，傳回修改筆數；pDataModelOld 的屬性為參數 @屬性名稱Old
        /// </summary>
        public int UpdateData(T pDataModel, T pDataModelOld)
        {
            // Both models become parameters. For a property accKind, the new value is bound as
            // @accKind and the old value as @accKindOld.
            return Execute(UpdateSQL("", ""), pDataModel, pDataModelOld);
        }

        /// <summary>
        /// 刪除一筆資料，傳回刪除筆數
        /// </summary>
        public int DeleteData(T pDataModel)
        {
            return Execute(DeleteSQL(""), pDataModel);
        }

        public void Dispose()
        {
            _connection.Dispose();
        }

        #endregion Method

        #region private Function

        /// <summary>
        /// 建立命令，param 的每個屬性為一個參數 @屬性名稱，paramOld 的為 @屬性名稱Old
        /// </summary>
        private DbCommand CreateCommand(string pSQL, object pParam, object pParamOld)
        {
            var command = _connection.CreateCommand();
            command.CommandText = pSQL;
            // The same loop runs twice: first the main object with no suffix, then the old object
            // with the suffix Old. A null object adds no parameters.
            foreach (var (param, suffix) in new[] { (pParam, ""), (pParamOld, "Old") })
            {
                // Every public instance property becomes a parameter, whether or not the SQL text
                // uses it.
                foreach (var property in param?.GetType().GetProperties() ?? new System.Reflection.PropertyInfo[0])
                {
                    var parameter = command.CreateParameter();
                    parameter.ParameterName = "@" + property.Name + suffix;
                    parameter.Value = property.GetValue(param) ?? DBNull.Value;
                    command.Parameters.Add(parameter);
                }
            }
            return command;
        }

        /// <summary>
        /// 執行命令，傳回異動筆數
        /// </summary>
        private int Execute(string pSQL, object pParam, object pParamOld = null)
        {
            // The connection is opened before the command is built and closed in finally, even if
            // execution throws.
            _connection.Open();
            try
            {
                using (var command = CreateCommand(pSQL, pParam, pParamOld))
                {
                    return command.ExecuteNonQuery();
                }
            }
            finally
            {
                _connection.Close();
            }
        }

        /// <summary>
        /// 執行查詢，依欄位名稱把每一列讀成一個 T
        /// </summary>
        private IEnumerable<T> Query(string pSQL, object pParam)
        {
            var result = new List<T>();
            _connection.Open();
            try
            {
                using (var command = CreateCommand(pSQL, pParam, null))
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // The new() constraint lets each row start from a default T. Properties
                        // that have no matching column keep their default values.
                        var item = new T();
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            // GetProperty(string) matches names case-sensitively. A column with no
                            // property of exactly that name is skipped.
                            var property = typeof(T).GetProperty(reader.GetName(i));
                            if (property != null && !reader.IsDBNull(i))
                            {
                                // For a Nullable property, the value is converted to the
                                // underlying type. For example, a long value 5 read into an int?
                                // property becomes int 5.
                                var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                                property.SetValue(item, Convert.ChangeType(reader.GetValue(i), type, CultureInfo.InvariantCulture));
                            }
                        }
                        result.Add(item);
                    }
                }
            }
            finally
            {
                _connection.Close();
            }
            // Rows are copied into the list while the reader is still open, so the result can be
            // enumerated after the connection has closed.
            return result;
        }

        #endregion private Function
    }
}
