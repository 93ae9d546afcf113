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
            var bytes = Encoding.UTF8.GetBytes(new string('x', 9000));
            Save("Invoices", 7, "big.txt", bytes);

            var file = new AttachmentRepo(settings).GetFile("Sales", "Invoices", 7).Single();
            Assert.Equal(bytes, file.RecordData);
            Assert.Equal("big.txt", file.FileName);
            Assert.Equal(4, file.DepartmentInfo_ID);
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
            Assert.Equal(TjResultCodes.Error, repo.DeleteAttachment("Sales", "Receipts", id).Single().Result);
        }

        [Fact]
        public void EntitiesAreInsertedUpdatedAndDeletedByKey()
        {
            var repo = new DapperRepo<PersonInfo, object>(settings);
            Assert.Equal(2, repo.Insert(new[] { Person("Ali", 20), Person("Reza", 20) }));
            var stored = repo.Query("select * from Person.PersonInfo where DepartmentInfo_ID = 20 order by PersonInfo_ID");

            stored[0].Mobile = "0935";
            Assert.True(repo.Update(new[] { stored[0] }));
            Assert.True(repo.Delete(new[] { stored[1] }));
            Assert.False(repo.Delete(new[] { stored[1] }));
            var left = repo.QuerySingle("select * from Person.PersonInfo where DepartmentInfo_ID = 20");
            Assert.Equal(("Ali", "0935"), (left.Name, left.Mobile));
        }

        [Fact]
        public void GetPersonsByFormNameListsTheDepartmentsPersonsThatArentDeleted()
        {
            var deleted = Person("Sara", 30);
            deleted.IsDeleted = true;
            new DapperRepo<PersonInfo, object>(settings).Insert(new[] { Person("Ali", 30), deleted, Person("Reza", 31) });
            var model = new PersonDepartment { CurrentUserID = 1, FormName = "", DepartmentInfo_ID = 30 };

            List<DropDown> common = new CommonRepo(settings).GetPersonsByFormName(model);
            model.FormName = null;
            List<DropDown> user = new UserRepo(settings).GetPersonsByFormName(model);
            Assert.Equal("Ali Family", common.Single().Label);
            Assert.Equal(common.Select(d => (d.Label, d.Value)), user.Select(d => (d.Label, d.Value)));
        }

        [Fact]
        public void PersonelReportGivesTheStoredPersons()
        {
            new DapperRepo<PersonInfo, object>(settings).Insert(new[] { Person("Maryam", 40) });

            var report = new UserRepo(settings).PersonelReport(15).Single(r => r.Name == "Maryam");
            Assert.Equal(("Family", "0912"), (report.Family, report.Mobile));
            Assert.True(report.PersonInfo_ID > 0);
        }

        [Fact]
        public void LogExceptionWritesAnErrorLogRow()
        {
            new AppException("Order {0} failed", 12).LogException(77, settings);

            var row = new DapperRepo<ErrorLogs, object>(settings).QuerySingle("select * from Generator.ErrorLogs where CreateUserID = 77");
            Assert.Contains("Order 12 failed", row.Message);
            Assert.True(row.LogDate > DateTime.Now.AddMinutes(-1));
        }

        [Fact]
        public void QueriesFollowDapperAndErrorsLeaveTheConnectionUsable()
        {
            var repo = new DapperRepo<DropDown, object>(settings);
            Assert.Equal(1, repo.Execute("insert into dbo.Attachments (Scema, FileName) values (@Scema, @FileName)", new { Scema = "Q", FileName = "q" }));
            Assert.Equal(2, repo.Execute("insert into dbo.Attachments (Scema, FileName) select Scema, FileName from dbo.Attachments where Scema = 'Q' union all select 'Q', 'r'", null));
            const string rows = "select FileName as Label, Attachment_ID as Value from dbo.Attachments where Scema = 'Q'";

            Assert.Throws<InvalidOperationException>(() => repo.QueryFirst(rows + " and 1 = 0"));
            Assert.Null(repo.QueryFirstOrDefault(rows + " and 1 = 0"));
            Assert.Equal("q", repo.QueryFirst(rows).Label);
            Assert.Throws<InvalidOperationException>(() => repo.QuerySingle(rows));
            Assert.Throws<InvalidOperationException>(() => repo.QuerySingleOrDefault(rows));
            Assert.Equal("r", repo.QuerySingleOrDefault(rows + " and FileName = 'r'").Label);
            Assert.Throws<SqlException>(() => repo.Query("select * from dbo.Missing"));
            Assert.Throws<SqlException>(() => repo.ExecuteProcedure("dbo.Missing", new { }));
            repo.ExecuteProcedure("Person.PersonelReport", new { CurrentUserId = 1 });
            Assert.Equal(3, repo.Query(rows).Count);
        }
    }
}
