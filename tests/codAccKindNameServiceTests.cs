/*
 * Tests codAccKindNameService end to end on a codAccKindNameRepository, giving each test its own
 * temporary database. xUnit creates a new instance for every test, so the constructor builds a
 * fresh, uniquely named database file from the schema script and Dispose deletes it. The static
 * constructor does the provider registration and the AutoMapper setup once. The Jobs tests check
 * each operation's return value and the stored rows. The Rules tests cover rejected input, missing
 * keys, quoted filter values, order-text checks and paging. Add seeds rows whose name is "kind "
 * followed by the key.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using AutoMapper;
using codAccKindNameT.Domain.DTOs;
using codAccKindNameT.Interface.AutoMapperProfile;
using codAccKindNameT.Interface.Service;
using codAccKindNameT.Repository;
using codAccKindNameT.Service;
using SqlServerStandIn;
using Xunit;

namespace codAccKindNameT.Tests
{
    /// <summary>
    /// codAccKindNameService 在 codAccKindNameRepository 與 SQL Server 代替品上的測試，每個測試一個新的資料庫
    /// </summary>
    public class codAccKindNameServiceTests : IDisposable
    {
        #region Property

        /// <summary>
        /// A GUID in the file name gives every test instance its own file, so no test sees another
        /// test's rows.
        /// </summary>
        private readonly string _databaseFile = Path.Combine(Path.GetTempPath(), "codAccKindName-test-" + Guid.NewGuid() + ".db");
        private readonly codAccKindNameService _service;

        #endregion

        #region Constructor

        /// <summary>
        /// Static, so the registration and Mapper.Initialize run once for the class rather than
        /// before every test.
        /// </summary>
        static codAccKindNameServiceTests()
        {
            DbProviderFactories.RegisterFactory("System.Data.SqlClient", SqlServerStandInFactory.Instance);
            Mapper.Initialize(cfg => cfg.AddProfile<codAccKindNameProfile>());
        }

        /// <summary>
        /// Every test starts from the schema script alone, so the expected row lists contain only
        /// what that test added.
        /// </summary>
        public codAccKindNameServiceTests()
        {
            using (var connection = SqlServerStandInFactory.Instance.CreateConnection())
            {
                connection.ConnectionString = "Data Source=" + _databaseFile;
                connection.Open();
                var command = connection.CreateCommand();
                command.CommandText = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "codAccKindName.sql"));
                command.ExecuteNonQuery();
            }
            _service = new codAccKindNameService(new codAccKindNameRepository("Data Source=" + _databaseFile, "System.Data.SqlClient"));
        }

        public void Dispose()
        {
            // Removes this test's database file after the test finishes.
            File.Delete(_databaseFile);
        }

        #endregion Constructor

        #region Jobs

        [Fact]
        public void NewData_AddsTheKind()
        {
            // NewData reports one affected row. The read-back then checks every column, and the
            // stop date is still null because none was given.
            Assert.Equal(1, _service.NewData(new codAccKindNameDTO { accKind = "1", accKindName = "Assets", ackCreateDate = new DateTime(2026, 1, 1), ackStopFlag = "N" }));

            var kind = Assert.Single(_service.SelectAllData());
            Assert.Equal(("1", "Assets", new DateTime(2026, 1, 1), "N", (DateTime?)null), (kind.accKind, kind.accKindName, kind.ackCreateDate.Value, kind.ackStopFlag, kind.ackStopDate));
        }

        [Fact]
        public void EditData_ChangesTheKind()
        {
            Add("1", "2");

            // The second argument is the old key. The edit keeps key "2" and must leave row "1" as
            // it was.
            Assert.Equal(1, _service.EditData(new codAccKindNameDTO { accKind = "2", accKindName = "Debts", ackStopFlag = "Y", ackStopDate = new DateTime(2026, 6, 30) }, "2"));

            var kind = _service.SelectDataByKeys("2").Single();
            Assert.Equal(("Debts", "Y", new DateTime(2026, 6, 30)), (kind.accKindName, kind.ackStopFlag, kind.ackStopDate.Value));
            Assert.Equal("kind 1", _service.SelectDataByKeys("1").Single().accKindName);

            // After the key itself changes from "2" to "3", the listing gives "1" and then "3".
            Assert.Equal(1, _service.EditData(new codAccKindNameDTO { accKind = "3", accKindName = "Equity" }, "2"));
            Assert.Equal(new[] { "1", "3" }, _service.SelectAllData().Select(x => x.accKind));
            // Moving key "3" onto the existing key "1" must fail with a DbException, and the next
            // check shows row "1" still has its name.
            Assert.ThrowsAny<DbException>(() => _service.EditData(new codAccKindNameDTO { accKind = "1", accKindName = "Equity" }, "3"));
            Assert.Equal("kind 1", _service.SelectDataByKeys("1").Single().accKindName);
        }

        [Fact]
        public void SelectDataByKeys_ReturnsThatKindOnly()
        {
            Add("1", "2");

            Assert.Equal("2", Assert.Single(_service.SelectDataByKeys("2")).accKind);
        }

        [Fact]
        public void SelectAllData_ListsEveryKindInKeyOrder()
        {
            // Rows are added out of order so the assertion can show that SelectAllData sorts by
            // accKind.
            Add("2", "3", "1");

            Assert.Equal(new[] { "1", "2", "3" }, _service.SelectAllData().Select(x => x.accKind));
        }

        [Fact]
        public void SelectDataWithSearchByPage_FiltersAndOrders()
        {
            Add("10", "11", "21", "22");
            int totalCount;

            // Both filters must match. An accKind containing "1" keeps 10, 11 and 21 but drops 22,
            // and every name contains "kind". Descending name order then gives 21, 11, 10, and
            // totalCount is 3.
            var page = _service.SelectDataWithSearchByPage(new Dictionary<string, string> { { "accKind", "1" }, { "accKindName", "kind" } }, "A.accKindName DESC", 0, 10, out totalCount);

            Assert.Equal(new[] { "21", "11", "10" }, page.Select(x => x.accKind));
            Assert.Equal(3, totalCount);
        }

        [Fact]
        public void DeleteDataByKeys_RemovesTheKind()
        {
            Add("1", "2");
            IcodAccKindNameService service = _service;

            Assert.Equal(1, service.DeleteDataByKeys("1"));

            Assert.Equal("2", Assert.Single(_service.SelectAllData()).accKind);
        }

        #endregion Jobs

        #region Rules

        [Fact]
        public void NewData_WithEmptyAccKind_ThrowsAndWritesNothing()
        {
            // Both the exact message and the empty table are checked, so the rejection must come
            // before any write.
            var ex = Assert.Throws<Exception>(() => _service.NewData(new codAccKindNameDTO { accKind = "", accKindName = "none" }));

            Assert.Equal("1. accKind不得為空！", ex.Message);
            Assert.Empty(_service.SelectAllData());
        }

        [Fact]
        public void EmptyKey_ThrowsArgumentNullException()
        {
            Add("1");

            // Edit, key lookup and delete all reject an empty or null key with
            // ArgumentNullException, and the seeded row remains.
            Assert.Throws<ArgumentNullException>(() => _service.EditData(new codAccKindNameDTO { accKind = "1" }, ""));
            Assert.Throws<ArgumentNullException>(() => _service.SelectDataByKeys(null));
            Assert.Throws<ArgumentNullException>(() => _service.DeleteDataByKeys(""));
            Assert.Single(_service.SelectAllData());
        }

        [Fact]
        public void EditData_OfMissingKey_ReturnsZero()
        {
            Add("1");

            // Editing a key that does not exist is not an error; it returns zero affected rows.
            Assert.Equal(0, _service.EditData(new codAccKindNameDTO { accKind = "9", accKindName = "none" }, "9"));
            Assert.Equal("1", Assert.Single(_service.SelectAllData()).accKind);
        }

        [Fact]
        public void SelectDataWithSearchByPage_FilterWithQuote_FindsItsRow()
        {
            Add("1");
            // The name contains a single quote, and the search value "O'B" below must still match
            // only this row.
            _service.NewData(new codAccKindNameDTO { accKind = "2", accKindName = "O'Brien" });
            int totalCount;

            // This overload takes no order text.
            var page = _service.SelectDataWithSearchByPage(new Dictionary<string, string> { { "accKindName", "O'B" } }, 0, 10, out totalCount);

            Assert.Equal("2", Assert.Single(page).accKind);
        }

        /// <summary>
        /// Each order text here must be refused with ArgumentException: one with a second
        /// statement, one with an unknown column and one with an unknown direction. Afterwards the
        /// table must still hold its one row.
        /// </summary>
        [Theory]
        [InlineData("A.accKind; DROP TABLE codAccKindName")]
        [InlineData("A.noSuchColumn")]
        [InlineData("A.accKind UP")]
        public void SelectDataWithSearchByPage_BadOrder_ThrowsArgumentException(string pORDER)
        {
            Add("1");
            int totalCount;

            Assert.Throws<ArgumentException>(() => _service.SelectDataWithSearchByPage(null, pORDER, 0, 10, out totalCount));
            Assert.Single(_service.SelectAllData());
        }

        [Fact]
        public void SelectDataWithSearchByPage_ReturnsThePageAndTheWholeCount()
        {
            Add("1", "2", "3", "4", "5");
            int totalCount;

            // Page index 1 with page size 2 over five rows returns "3" and "2", so the default
            // order is descending by key. totalCount still counts all five rows.
            var page = _service.SelectDataWithSearchByPage(new Dictionary<string, string>(), 1, 2, out totalCount);

            Assert.Equal(new[] { "3", "2" }, page.Select(x => x.accKind));
            Assert.Equal(5, totalCount);
        }

        #endregion Rules

        #region private Function

        /// <summary>
        /// 新增資料 accKind = 每個键，accKindName = "kind " + 键
        /// </summary>
        private void Add(params string[] pKeys)
        {
            // Sets only the key, the name and the stop flag, so the create and stop dates stay
            // unset.
            foreach (var key in pKeys)
            {
                _service.NewData(new codAccKindNameDTO { accKind = key, accKindName = "kind " + key, ackStopFlag = "N" });
            }
        }

        #endregion private Function
    }
}
