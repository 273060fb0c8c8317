// Contract of the SQL Server stand-in (stubs/SqlServer, test/dev only) as Mono's System.Data.SqlClient sees it.
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Xunit;

namespace NxTests
{
    public class SqlServerContractTests : IClassFixture<SqlStandIn>
    {
        private readonly SqlStandIn oSql;

        public SqlServerContractTests(SqlStandIn oStandIn) { oSql = oStandIn; }

        /// <summary>Opens a connection with the string built as the libraries build it (MARS on).</summary>
        private SqlConnection Open()
        {
            var oBuilder = new SqlConnectionStringBuilder
            {
                DataSource = oSql.DataSource,
                UserID = "sa",
                Password = "NxStandIn_1",
                InitialCatalog = "NxBackOffice",
                IntegratedSecurity = false,
                ConnectTimeout = 30,
                MultipleActiveResultSets = true
            };
            var oConn = new SqlConnection(oBuilder.ConnectionString);
            oConn.Open();
            return oConn;
        }

        private static int InsertMaster(SqlConnection oConn, string sMaster, int nStatus)
        {
            var oCmd = new SqlCommand("Insert into tbl_EC_Master ([Master], [Status]) values (@Master, @Status); SELECT @@IDENTITY as MasterID", oConn);
            oCmd.Parameters.AddWithValue("@Master", sMaster);
            oCmd.Parameters.AddWithValue("@Status", nStatus);
            return Convert.ToInt32(oCmd.ExecuteScalar());
        }

        [Fact]
        public void ConnectionStringAsTheLibrariesBuildItOpens()
        {
            using (SqlConnection oConn = Open())
            {
                Assert.Equal(System.Data.ConnectionState.Open, oConn.State);
                Assert.Contains("MultipleActiveResultSets=True", oConn.ConnectionString);
                Assert.Equal(1, Convert.ToInt32(new SqlCommand("select 1", oConn).ExecuteScalar()));
            }
        }

        [Fact]
        public void InsertBatchWithIdentityReturnsTheNewId()
        {
            using (SqlConnection oConn = Open())
            {
                int nFirst = InsertMaster(oConn, "identity-a", 1);
                int nSecond = InsertMaster(oConn, "identity-b", 1);
                Assert.True(nFirst > 0);
                Assert.Equal(nFirst + 1, nSecond);
                var oCmd = new SqlCommand("Select [Master] from [dbo].[tbl_EC_Master] with(nolock) where [EC_MasterID]=@Master", oConn);
                oCmd.Parameters.AddWithValue("@Master", nSecond);
                Assert.Equal("identity-b", oCmd.ExecuteScalar());
            }
        }

        [Fact]
        public void RowNumberPageWithNvarcharBoundsReturnsTheRightRows()
        {
            using (SqlConnection oConn = Open())
            {
                for (int i = 1; i <= 5; i++)
                    InsertMaster(oConn, "page-" + i, 77);
                var oCmd = new SqlCommand("SELECT* FROM(SELECT ROW_NUMBER() OVER(ORDER BY EC_MasterID) AS RowNr, [Master] from tbl_EC_Master with (nolock) " +
                    "where [Status] = 77) t WHERE RowNr BETWEEN @Initial AND @MaxCount", oConn);
                oCmd.Parameters.AddWithValue("@Initial", "2");
                oCmd.Parameters.AddWithValue("@MaxCount", "4");
                var oNames = new List<string>();
                using (SqlDataReader oReader = oCmd.ExecuteReader())
                    while (oReader.Read())
                        oNames.Add(Convert.ToString(oReader.GetValue(1)));
                Assert.Equal(new[] { "page-2", "page-3", "page-4" }, oNames);
            }
        }

        [Fact]
        public void SecondCommandRunsWhileAReaderIsOpen()
        {
            using (SqlConnection oConn = Open())
            {
                InsertMaster(oConn, "mars-1", 5);
                InsertMaster(oConn, "mars-2", 5);
                var oReader = new SqlCommand("Select [EC_MasterID], [Master] from tbl_EC_Master with (nolock) where [Status] = 5", oConn).ExecuteReader();
                Assert.True(oReader.Read());
                var oCount = new SqlCommand("Select count(*) from tbl_EC_Master where [Status] = @Status", oConn);
                oCount.Parameters.AddWithValue("@Status", 5);
                Assert.Equal(2, Convert.ToInt32(oCount.ExecuteScalar()));
                Assert.True(oReader.Read());
                Assert.Equal("mars-2", oReader.GetValue(1));
                Assert.False(oReader.Read());
            }
        }

        [Fact]
        public void StatementErrorSurfacesAsSqlException()
        {
            using (SqlConnection oConn = Open())
            {
                var oEx = Assert.Throws<SqlException>(() => new SqlCommand("Select NoSuchColumn from tbl_EC_Master", oConn).ExecuteReader());
                Assert.Contains("NoSuchColumn", oEx.Message);
                Assert.Equal(1, Convert.ToInt32(new SqlCommand("select 1", oConn).ExecuteScalar()));
            }
        }

        [Fact]
        public void NullStringParameterGivesError8178()
        {
            using (SqlConnection oConn = Open())
            {
                var oCmd = new SqlCommand("Insert into tbl_EC_Master ([Master], [Status]) values (@Master, @Status)", oConn);
                oCmd.Parameters.AddWithValue("@Master", (string)null);
                oCmd.Parameters.AddWithValue("@Status", 1);
                var oEx = Assert.Throws<SqlException>(() => oCmd.ExecuteNonQuery());
                Assert.Equal(8178, oEx.Number);
                Assert.Contains("expects the parameter '@Master', which was not supplied", oEx.Message);
            }
        }
    }
}
