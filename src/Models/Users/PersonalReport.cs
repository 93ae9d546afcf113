/*
 * Row shape for Person.PersonelReport, filled by Dapper matching result column names to these
 * properties. Birth and employment dates are held as strings, in whatever form the query returns
 * them.
 */
namespace Calritra.Core.Domains.Models.Users
{
    public class PersonalReport
    {
        public long PersonInfo_ID { get; set; }

        public string Name { get; set; }
        public string Family { get; set; }
        public string Mobile { get; set; }
        public string PersonTel { get; set; }
        public string Address { get; set; }
        public string BirthDate { get; set; }
        public string EmploymentDate { get; set; }
        public string EducationTitle { get; set; }
        public string ExtraInfo { get; set; }

    }
}
