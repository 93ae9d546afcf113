/*
 * Dapper.Contrib entity for [Person].[PersonInfo]. Because PersonInfo_ID carries [Key], a Contrib
 * Insert leaves it out, and Update and Delete find the row by it. No property is marked
 * [Write(false)] or [Computed], so Contrib writes every property as a column of the same name,
 * including FullNameWithID, CompositName and the property named Where, and the table needs a
 * column for each. TSCode is held as a byte array, and each Is* role flag is a plain bool that
 * defaults to false.
 */
using System;
using Dapper.Contrib.Extensions;

namespace Calritra.Core.Domains.Entities
{
    [Table("[Person].[PersonInfo]")]
    public class PersonInfo
    {
        [Key]
        public long PersonInfo_ID { get; set; }
        public bool IsDeleted { get; set; }
        public string Name { get; set; }
        public string Family { get; set; }
        public string FatherName { get; set; }
        public string NationalID { get; set; }
        public string ShenasnameID { get; set; }
        public bool IsActivePerson { get; set; }
        public long CreateUserID { get; set; }
        public long UpdateUserID { get; set; }
        public DateTime CreateDate { get; set; }
        public byte[] TSCode { get; set; }
        public long TSCodeID { get; set; }
        public bool IsEditable { get; set; }
        public long MainAccount_ID { get; set; }
        public DateTime UpdateDate { get; set; }
        public long RowStateColor { get; set; }
        public long Where { get; set; }
        public string CompositName { get; set; }
        public string CompositCoding { get; set; }
        public string CompositID { get; set; }
        public int CurrentLevel { get; set; }
        public long ParentPersonInfo_ID { get; set; }
        public long ProcessID { get; set; }
        public bool IsUser { get; set; }
        public bool IsSupervisor { get; set; }
        public bool IsTransporter { get; set; }
        public bool IsCollector { get; set; }
        public bool IsUserAnb { get; set; }
        public bool IsVisitor { get; set; }
        public bool IsEmployee { get; set; }
        public bool IsCourier { get; set; }
        public bool IsDriver { get; set; }
        public bool IsAccounter { get; set; }
        public bool IsSaleDirector { get; set; }
        public bool Installer { get; set; }
        public int MISEmpCode { get; set; }
        public string FullNameWithID { get; set; }
        public string Mobile { get; set; }
        public string Email { get; set; }
        public bool InOutFreeAllow { get; set; }
        public long DepartmentInfo_ID { get; set; }
    }
}
