/*
 * UserForm plus a department id, the input to both GetPersonsByFormName methods.
 */
namespace Calritra.Core.Domains.Models.Users
{
    public class PersonDepartment : UserForm
    {
        public long DepartmentInfo_ID { get; set; }
    }
}
