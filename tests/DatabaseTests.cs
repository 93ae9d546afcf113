using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using Calritra.Core.Domains;
using Calritra.Core.Domains.CustomActionResult;
using Calritra.Core.Domains.Entities;
using Calritra.Core.Domains.Helpers;
using Calritra.Core.Domains.Models.Attachments;
using Calritra.Core.Domains.Models.Controls;
using Calritra.Core.Domains.Models.Users;
using Calritra.Core.Domains.Repositories;
using Calritra.Stubs.SqlServer;
using Dapper;
using Microsoft.AspNetCore.Http;
using Xunit;

namespace Calritra.Tests
{
    /// <summary>
    /// The SQL Server stand-in on a free loopback port, shared by the tests of one class.
    /// </summary>
    public sealed class StandIn : IDisposable
    {
        private readonly TdsServer server = new(0);

        public StandIn()
        {
            server.Start();
            Settings = new AppSettings { ConnectionString = $"Server=127.0.0.1,{server.Port};User ID=sa;" };
        }

        public AppSettings Settings { get; }

        /// <summary>
        /// Stops the listener, which ends its accept loop.
        /// </summary>
        public void Dispose() => server.Dispose();
    }

    public class DatabaseTests : IClassFixture<StandIn>
    {
        private readonly AppSettings settings;

        public DatabaseTests(StandIn standIn)
        {
            settings = standIn.Settings;
        }

        private List<TjResultSql> Save(string table, int referenceId, string fileName, byte[] bytes)
        {
            // The upload wraps the bytes as a form file; the user 3, department 4 and field 5 are
            // fixed, and GetFileReturnsTheSavedBytes checks the department.
            var upload = new FormFile(new MemoryStream(bytes), 0, bytes.Length, "file", fileName);
            return new AttachmentRepo(settings).SaveAttachment("Sales", table,
                new Attachment { AttachmentTitle = fileName, FilePath = "/files", ReferenceId = referenceId, CurrentUserId = 3 },
                new AttFileBinary { RecordData = upload, DepartmentInfo_ID = 4, FieldID = 5 });
        }

        private static PersonInfo Person(string name, long department) => new()
        {
            Name = name, Family = "Family", Mobile = "0912", DepartmentInfo_ID = department,
            CreateDate = DateTime.Now, UpdateDate = DateTime.Now
        };

        [Fact]
        public void SaveAttachmentStoresTheFileAndGetAttachmentsListsIt()
        {
            // Two files go to reference 7 and one to 8, so listing 7 must return exactly a.txt and
            // b.txt in the order saved.
            var saved = Save("Orders", 7, "a.txt", new byte[] { 1, 2 }).Single();
            Save("Orders", 7, "b.txt", new byte[] { 3 });
            Save("Orders", 8, "c.txt", new byte[] { 4 });

            Assert.Equal(TjResultCodes.Ok, saved.Result);
            Assert.False(string.IsNullOrEmpty(saved.Message));
            var listed = new AttachmentRepo(settings).GetAttachments("Sales", "Orders", 7);
            Assert.Equal(new[] { "a.txt", "b.txt" }, listed.Select(a => a.AttachmentTitle));
            Assert.All(listed, a => Assert.Equal(7, a.ReferenceId));
        }

        [Fact]
        public void GetFileReturnsTheSavedBytes()
        {
            // 9000 bytes exceed one packet either way, so both the upload and the reply span
            // several TDS packets; the reply needs three, since two packets of 4088 hold only 8176
            // bytes.
            var bytes = Encoding.UTF8.GetBytes(new string('x', 9000));
            Save("Invoices", 7, "big.txt", bytes);

            var file = new AttachmentRepo(settings).GetFile("Sales", "Invoices", 7).Single();
            Assert.Equal(bytes, file.RecordData);
            Assert.Equal("big.txt", file.FileName);
            Assert.Equal(4, file.DepartmentInfo_ID);
            // A reference with nothing stored gives an empty list rather than an exception.
            Assert.Empty(new AttachmentRepo(settings).GetFile("Sales", "Invoices", 99));
        }

        [Fact]
        public void DeleteAttachmentRemovesItOnceAndThenAnswers400()
        {
            Save("Receipts", 7, "a.txt", new byte[] { 1 });
            var repo = new AttachmentRepo(settings);
            long id = repo.GetAttachments("Sales", "Receipts", 7).Single().Id;

            var deleted = repo.DeleteAttachment("Sales", "Receipts", id).Single();
            Assert.Equal((TjResultCodes.Ok, id), (deleted.Result, deleted.ResultValue));
            Assert.Empty(repo.GetAttachments("Sales", "Receipts", 7));
            Assert.Empty(repo.GetFile("Sales", "Receipts", 7));
            // The row is already gone, so the second delete of the same id must answer Error.
            Assert.Equal(TjResultCodes.Error, repo.DeleteAttachment("Sales", "Receipts", id).Single().Result);
        }

        [Fact]
        public void EntitiesAreInsertedUpdatedAndDeletedByKey()
        {
            var repo = new DapperRepo<PersonInfo, object>(settings);
            Assert.Equal(2, repo.Insert(new[] { Person("Ali", 20), Person("Reza", 20) }));
            const string department = "select * from Person.PersonInfo where DepartmentInfo_ID = @Department order by PersonInfo_ID";
            // Ordered by key, so stored[0] is the first person inserted and stored[1] the second.
            var stored = repo.Query(department, new { Department = 20 });

            stored[0].Mobile = "0935";
            Assert.True(repo.Update(new[] { stored[0] }));
            Assert.True(repo.Delete(new[] { stored[1] }));
            // The second delete finds no row, so Delete reports false.
            Assert.False(repo.Delete(new[] { stored[1] }));
            var left = repo.Query(department, new { Department = 20 }).Single();
            Assert.Equal(("Ali", "0935"), (left.Name, left.Mobile));
        }

        [Fact]
        public void GetPersonsByFormNameListsTheDepartmentsPersonsThatArentDeleted()
        {
            var deleted = Person("Sara", 30);
            deleted.IsDeleted = true;
            // Department 30 holds one live and one deleted person, and 31 holds another person, so
            // exactly one entry is expected; its label joins name and family with a space.
            new DapperRepo<PersonInfo, object>(settings).Insert(new[] { Person("Ali", 30), deleted, Person("Reza", 31) });
            var model = new PersonDepartment { CurrentUserID = 1, FormName = "", DepartmentInfo_ID = 30 };

            List<DropDown> common = new CommonRepo(settings).GetPersonsByFormName(model);
            // CommonRepo is given an empty form name and UserRepo null, and both must give the
            // same list.
            model.FormName = null;
            List<DropDown> user = new UserRepo(settings).GetPersonsByFormName(model);
            Assert.Equal("Ali Family", common.Single().Label);
            Assert.Equal(common.Select(d => (d.Label, d.Value)), user.Select(d => (d.Label, d.Value)));
        }

        [Fact]
        public void PersonelReportGivesTheStoredPersons()
        {
            new DapperRepo<PersonInfo, object>(settings).Insert(new[] { Person("Maryam", 40) });

            // Other tests add persons to the same database, so the row is picked by name rather
            // than expecting a single row.
            var report = new UserRepo(settings).PersonelReport(15).Single(r => r.Name == "Maryam");
            Assert.Equal(("Family", "0912"), (report.Family, report.Mobile));
            Assert.True(report.PersonInfo_ID > 0);
        }

        [Fact]
        public void LogExceptionWritesAnErrorLogRow()
        {
            // The format argument 12 must be filled in before the message is stored, and user 77
            // is used by no other test, so the query below finds one row.
            new AppException("Order {0} failed", 12).LogException(77, settings);

            var row = new DapperRepo<ErrorLogs, object>(settings).Query("select * from Generator.ErrorLogs where CreateUserID = @User", new { User = 77 }).Single();
            Assert.Contains("Order 12 failed", row.Message);
            Assert.True(row.LogDate > DateTime.Now.AddMinutes(-1));
        }

        [Fact]
        public void QueriesFollowDapperAndErrorsLeaveTheConnectionUsable()
        {
            var repo = new DapperRepo<DropDown, object>(settings);
            const string rows = "select UserName as Label, Users_ID as Value from Person.Users";
            const string none = rows + " where Users_ID is null";
            // Expects Person.Users to start empty: one insert, then the copy adds one row per
            // existing user, giving two.
            Assert.Equal(1, repo.Execute("insert into Person.Users (UserName) values (@UserName)", new { UserName = "q" }));
            Assert.Equal(1, repo.Execute("insert into Person.Users (UserName) select UserName || 'r' from Person.Users", null));

            // With no rows, QueryFirst throws while the OrDefault forms give null; with two rows,
            // both Single forms throw.
            Assert.Throws<InvalidOperationException>(() => repo.QueryFirst(none));
            Assert.Null(repo.QueryFirstOrDefault(none));
            Assert.Null(repo.QuerySingleOrDefault(none));
            Assert.Equal("q", repo.QueryFirst(rows).Label);
            Assert.Throws<InvalidOperationException>(() => repo.QuerySingle(rows));
            Assert.Throws<InvalidOperationException>(() => repo.QuerySingleOrDefault(rows));
            Assert.Equal("qr", repo.QuerySingle(rows + " where Users_ID = (select max(Users_ID) from Person.Users)").Label);
            // Failures reach the caller as SqlException, and the calls after them still work
            // against the same server.
            Assert.Throws<SqlException>(() => repo.Query("select * from dbo.Missing"));
            Assert.Throws<SqlException>(() => repo.ExecuteProcedure("dbo.Missing", new { }));
            repo.ExecuteProcedure("Person.PersonelReport", new { CurrentUserId = 1 });
            // The count is still two after the failures and the procedure call.
            Assert.Equal(2, repo.Query(rows).Count);
        }
    }
}
