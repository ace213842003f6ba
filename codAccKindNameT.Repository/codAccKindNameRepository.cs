/*
 * Supplies the SQL text that the generic ADO repository base runs against the codAccKindName
 * table, with one override per operation. The base class is built from the connection string and
 * provider name, and it binds the @-named parameters. Select, delete and update filter on accKind,
 * and a null key parameter turns that filter off.
 */
using System;
using System.Data.Common;

using Core.Repository;
using codAccKindNameT.Domain;
using codAccKindNameT.Interface;
using codAccKindNameT.Interface.Repository;
using MyLibrary;

namespace codAccKindNameT.Repository
{
    public class codAccKindNameRepository : GenericADORepository<codAccKindName>, IcodAccKindNameRepository, IDisposable
    {

        #region Constructor

        public codAccKindNameRepository(String pConnectionString, String pProviderName)
            : base(pConnectionString, pProviderName)
        {

        }

        #endregion Constructor

        #region Method

        protected override string SelectSQL()
        {
            // When @accKind is null, the OR branch is true for every row, so all rows are
            // returned, ordered by accKind.
            string sql =@"
SELECT TOP 100 PERCENT *
    FROM codAccKindName A
    WHERE 1 = 1
    --AND (A.{@Key} = @{@Key} OR {@Key} IS NULL)
	AND (A.accKind = @accKind OR @accKind IS NULL)

    ORDER BY  A.accKind             --A.{@Key}
";
            return sql;
        }

        protected override string SelectAnySQL(string pSELECT, string pWHERE, string pORDER)
        {
            string sql = @"
SELECT TOP 100 PERCENT *
    FROM codAccKindName A
    WHERE 1 = 1
    ORDER BY   A.accKind       
";
            // The fixed query and the caller's SELECT, WHERE and ORDER fragments go to the
            // extension method, and its output is returned unchanged.
            return sql.SelectExtension(pSELECT, pWHERE, pORDER);
        }

        protected override string InsertSQL()
        {
            string sql =@"
INSERT INTO codAccKindName
    ( accKind,
accKindName,
ackCreateDate,
ackStopFlag,
ackStopDate
)
VALUES
    (@accKind,
@accKindName,
@ackCreateDate,
@ackStopFlag,
@ackStopDate
)
";
            return sql;
        }

        protected override string DeleteSQL(string pWHERE)
        {
            string sql =@"
DELETE A
    FROM codAccKindName A
    WHERE 1 = 1
	AND (A.accKind = @accKind OR @accKind IS NULL)

";
            return sql.DeleteSqlExtension(pWHERE);        }

        protected override string UpdateSQL(string pSET, string pWHERE)
        {
            // The row is found by @accKindOld while accKind is set from @accKind, so an update can
            // change the key itself.
            string sql =@"
UPDATE A
    SET accKind = @accKind,
accKindName = @accKindName,
ackCreateDate = @ackCreateDate,
ackStopFlag = @ackStopFlag,
ackStopDate = @ackStopDate

    FROM codAccKindName A
    WHERE 1 = 1
	AND (A.accKind = @accKindOld OR @accKindOld IS NULL)

";
            return sql.UpdateSqlExtension(pSET, pWHERE);            
        }

        #endregion Method

    }
}
