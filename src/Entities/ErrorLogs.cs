/*
 * Dapper.Contrib entity for Generator.ErrorLogs, with the [Key] ID generated by the database and
 * skipped on insert. ExtentionsRepo.SaveLogException sets only Message, CreateUserID, CreateDate
 * and LogDate, so every other property is written with its C# default, such as 0, false or null.
 */
using System;
using Dapper.Contrib.Extensions;

namespace Calritra.Core.Domains.Entities
{
    [Table("Generator.ErrorLogs")]
    public class ErrorLogs
    {
        [Key]
        public long ID { get; set; }
        public string Message { get; set; }
        public DateTime LogDate { get; set; }
        public int LogTypeID { get; set; }
        public string LogOwnerComponent { get; set; }
        public bool IsRead { get; set; }
        public long PersonID { get; set; }
        public string Details { get; set; }
        public long TSCodeID { get; set; }
        public bool IsEditable { get; set; }
        public DateTime CreateDate { get; set; }
        public long CreateUserID { get; set; }
        public bool IsDeleted { get; set; }
        public long DepRowID { get; set; }
        public long DepartmentInfo_ID { get; set; }
    }
}
