/*
 * Dapper.Contrib entity mapping one row of the Person.Users table; its nullable properties hold
 * columns that may be NULL.
 */
using Dapper.Contrib.Extensions;
using System;

namespace Calritra.Core.Domains.Entities
{
    /// <summary>
    /// The name includes the schema, so Dapper.Contrib uses it as written instead of deriving a
    /// table name from the class name.
    /// </summary>
    [Table("Person.Users")]
    public class Users
    {
        /// <summary>
        /// [Key] marks a database-generated identity: Dapper.Contrib's Insert leaves this column
        /// out and returns the new ID, and Update and Delete find the row by it.
        /// </summary>
        [Key()]
        public long Users_ID { get; set; }
        public bool IsDeleted { get; set; }
        public string UserName { get; set; }
        public string UserPassword { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// Salt and hash are raw byte arrays, kept alongside the string password properties.
        /// </summary>
        public byte[] PasswordSalt { get; set; }
        public byte[] PasswordHash { get; set; }
        public long PersonInfoID { get; set; }
        public long? WareHouseDef { get; set; }
        public long UpdateUserID { get; set; }
        public long CreateUserID { get; set; }
        public DateTime CreateDate { get; set; }
        public long TSCodeID { get; set; }
        public long DepCodeDef { get; set; }
        public string MagnetCardNo { get; set; }
        public bool IsActive { get; set; }
        public long? Cashes_ID { get; set; }
        public bool IsEditable { get; set; }
        public long SecurityLevels_ID { get; set; }
        public DateTime? UpdateDate { get; set; }
        public long DepartmentInfo_ID { get; set; }
        public long DepRowID { get; set; }
        public DateTime? LastChangePassword { get; set; }
        public bool PosLoginWithFinger { get; set; }
        public bool DestinationWarehouseLimit { get; set; }
        public long FundMainAccount_ID { get; set; }
        public string AssistPassWord { get; set; }
        public string UserLevel { get; set; }
    }
}
