/*
 * Runs each codAccKindNameService operation against a fresh database and prints the results to the
 * console. It registers SqlServerStandInFactory under the provider name the repository requests,
 * creates a uniquely named database file in the temp folder, runs the schema script on it, and
 * configures AutoMapper. It then builds the service on a codAccKindNameRepository that points at
 * that file. The calls add two kinds, show an empty accKind being rejected, edit one kind, query
 * by key, list all kinds, fetch a filtered page and finally delete a kind.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using AutoMapper;
using codAccKindNameT.Domain.DTOs;
using codAccKindNameT.Interface.AutoMapperProfile;
using codAccKindNameT.Interface.Service;
using codAccKindNameT.Repository;
using codAccKindNameT.Service;
using SqlServerStandIn;

namespace example
{
    /// <summary>
    /// 範例：在新的資料庫執行 codAccKindNameService 的每個功能
    /// </summary>
    public class Program
    {
        public static void Main()
        {
            #region 資料庫與服務

            // This must run before the repository is constructed, because its constructor looks up
            // the factory by this provider name.
            DbProviderFactories.RegisterFactory("System.Data.SqlClient", SqlServerStandInFactory.Instance);
            // A new GUID in the file name gives every run its own empty database.
            string connectionString = "Data Source=" + Path.Combine(Path.GetTempPath(), "codAccKindName-example-" + Guid.NewGuid() + ".db");
            using (var connection = SqlServerStandInFactory.Instance.CreateConnection())
            {
                connection.ConnectionString = connectionString;
                connection.Open();
                var command = connection.CreateCommand();
                // The schema script is read from the program's output folder and run as a single
                // command. This connection is disposed before the service starts using the file.
                command.CommandText = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "codAccKindName.sql"));
                command.ExecuteNonQuery();
            }
            // AutoMapper is configured once, statically, with codAccKindNameProfile before the
            // service is used.
            Mapper.Initialize(cfg => cfg.AddProfile<codAccKindNameProfile>());
            var service = new codAccKindNameService(new codAccKindNameRepository(connectionString, "System.Data.SqlClient"));

            #endregion

            #region 功能

            Console.WriteLine("NewData: " + service.NewData(new codAccKindNameDTO { accKind = "1", accKindName = "Assets", ackCreateDate = new DateTime(2026, 1, 1), ackStopFlag = "N" }));
            Console.WriteLine("NewData: " + service.NewData(new codAccKindNameDTO { accKind = "2", accKindName = "Liabilities", ackCreateDate = new DateTime(2026, 1, 2), ackStopFlag = "N" }));
            try
            {
                // The exception is caught and its message printed so the remaining steps still
                // run.
                service.NewData(new codAccKindNameDTO { accKind = "" });
            }
            catch (Exception ex)
            {
                Console.WriteLine("NewData with an empty accKind: " + ex.Message);
            }
            // The second argument is the key from before the change. Here the key stays "2" while
            // the name, stop flag and stop date change.
            Console.WriteLine("EditData: " + service.EditData(new codAccKindNameDTO { accKind = "2", accKindName = "Debts", ackCreateDate = new DateTime(2026, 1, 2), ackStopFlag = "Y", ackStopDate = new DateTime(2026, 6, 30) }, "2"));
            Print("SelectDataByKeys(\"2\")", service.SelectDataByKeys("2"));
            Print("SelectAllData", service.SelectAllData());
            int totalCount;
            // Filters on ackStopFlag "N", orders by name and asks for page 0 with 10 rows per
            // page. totalCount receives the number of matching rows.
            var page = service.SelectDataWithSearchByPage(new Dictionary<string, string> { { "ackStopFlag", "N" } }, "A.accKindName ASC", 0, 10, out totalCount);
            Print("SelectDataWithSearchByPage(ackStopFlag N, A.accKindName ASC, page 0 of 10), total " + totalCount, page);
            // The delete is reached through a variable of interface type IcodAccKindNameService.
            IcodAccKindNameService deleter = service;
            Console.WriteLine("DeleteDataByKeys(\"1\"): " + deleter.DeleteDataByKeys("1"));
            Print("SelectAllData", service.SelectAllData());

            #endregion
        }

        /// <summary>
        /// 印出資料
        /// </summary>
        private static void Print(string pTitle, IEnumerable<codAccKindNameDTO> pData)
        {
            Console.WriteLine(pTitle + ":");
            foreach (var item in pData)
            {
                // A null ackStopDate prints as empty text in its placeholder.
                Console.WriteLine("  {0} | {1} | {2:yyyy-MM-dd} | {3} | {4:yyyy-MM-dd}", item.accKind, item.accKindName, item.ackCreateDate, item.ackStopFlag, item.ackStopDate);
            }
        }
    }
}
