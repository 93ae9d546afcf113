// Runs each job of the library once against the connection string given as the first argument,
// attaching the files whose paths follow it to one record.
using System;
using System.IO;
using System.Linq;
using Calritra.Core.Domains;
using Calritra.Core.Domains.Entities;
using Calritra.Core.Domains.Helpers;
using Calritra.Core.Domains.Models.Attachments;
using Calritra.Core.Domains.Models.Users;
using Calritra.Core.Domains.Repositories;
using Microsoft.AspNetCore.Http;

// Exercises the library's repositories once, in order, against the database named by the first
// argument. It inserts two persons into department 1 and prints that department's drop-down and a
// personnel report. It then stores each remaining argument as a file attachment of record 100
// under Sales/Orders, reads the attachments back and deletes one. Last, it logs an exception and
// counts the error log rows.
var settings = new AppSettings { ConnectionString = args[0] };
const long department = 1;
const int record = 100;

var persons = new[] { "Ali", "Sara" }.Select(name => new PersonInfo
{
    Name = name, Family = "Ahmadi", Mobile = "0912", DepartmentInfo_ID = department, CreateDate = DateTime.Now, UpdateDate = DateTime.Now
});
Console.WriteLine($"Persons inserted: {new DapperRepo<PersonInfo, object>(settings).Insert(persons)}");
foreach (var item in new CommonRepo(settings).GetPersonsByFormName(new PersonDepartment { CurrentUserID = 1, DepartmentInfo_ID = department }))
{
    Console.WriteLine($"Drop-down: {item.Label} = {item.Value}");
}
foreach (var row in new UserRepo(settings).PersonelReport(1))
{
    Console.WriteLine($"Report: {row.PersonInfo_ID} {row.Name} {row.Family} {row.Mobile}");
}

var attachments = new AttachmentRepo(settings);
foreach (var path in args.Skip(1))
{
    // The stream is disposed at the end of each pass, so SaveAttachment has to read the upload
    // within its own call.
    using var stream = File.OpenRead(path);
    var upload = new FormFile(stream, 0, stream.Length, "file", Path.GetFileName(path));
    // Single throws unless the save answers with exactly one result row.
    var saved = attachments.SaveAttachment("Sales", "Orders",
        new Attachment { AttachmentTitle = upload.FileName, FilePath = path, ReferenceId = record, CurrentUserId = 1 },
        new AttFileBinary { RecordData = upload, DepartmentInfo_ID = (int)department }).Single();
    Console.WriteLine($"Saved {path}: {saved.Result} {saved.Message}");
}
var listed = attachments.GetAttachments("Sales", "Orders", record);
foreach (var attachment in listed)
{
    Console.WriteLine($"Attachment {attachment.Id}: {attachment.AttachmentTitle}");
}
foreach (var file in attachments.GetFile("Sales", "Orders", record))
{
    Console.WriteLine($"File {file.FileName}: {file.RecordData.Length} bytes");
}
// Only the first listed attachment is deleted; First throws when record 100 has none, as when no
// file path was given and none was stored before.
foreach (var row in attachments.DeleteAttachment("Sales", "Orders", listed.First().Id))
{
    Console.WriteLine($"Deleted: {row.Result} {row.Message} {row.ResultValue}");
}

try
{
    throw new AppException("Example failure");
}
catch (AppException e)
{
    e.LogException(1, settings);
}
Console.WriteLine($"Error log rows: {new DapperRepo<long, object>(settings).QuerySingle("select count(*) from Generator.ErrorLogs")}");
// Reads args[1], so the program needs at least one file path after the connection string.
Console.WriteLine($"First file's size in words: {new FileInfo(args[1]).Length.ToString().NumberToString()}");
