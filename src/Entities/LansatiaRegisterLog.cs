using System;
using Dapper.Contrib.Extensions;

namespace Calritra.Core.Domains.Entities
{
    /// <summary>
    /// Dapper.Contrib maps this type to Person.LansatiaRegisterLog. The [Key] id is treated as
    /// database-generated and skipped on insert.
    /// </summary>
    [Table("[Person].[LansatiaRegisterLog]")]
    public class LansatiaRegisterLog
    {
        [Key]
        public long LansatiaRegisterLog_ID { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsEditable { get; set; }
        public long CreateUserID { get; set; }
        public DateTime CreateDate { get; set; }
        public long UpdateUserID { get; set; }
        public DateTime UpdateDate { get; set; }
        public string RegisterCode { get; set; }
        public long PersonInfo_ID { get; set; }
        public string Mobile { get; set; }
    }
}
