/*
 * Person queries for user screens: the same form-name lookup as CommonRepo, and a personnel report
 * for one acting user, each run on its own connection.
 */
using System.Collections.Generic;
using Calritra.Core.Domains.Entities;
using Calritra.Core.Domains.Helpers;
using Calritra.Core.Domains.Models.Controls;
using Calritra.Core.Domains.Models.Users;

namespace Calritra.Core.Domains.Repositories
{
    public class UserRepo
    {
        private readonly AppSettings settings;

        public UserRepo(AppSettings settings)
        {
            this.settings = settings;
        }

        public List<DropDown> GetPersonsByFormName(PersonDepartment model)
        {
            var repo = new DapperRepo<DropDown, DropDown>(settings);
            // FormName is rewritten the same way as in CommonRepo: "" goes as NULL, null goes as
            // "", and other values go unchanged.
            return repo.Query(@"EXEC [Person].[GetPersonsByFormName]
    @CurrentUserID = @CurrentUserID, --int
    @FormName = @FormName, --varchar(100)
    @DepartmentInfo_ID = @DepartmentInfo_ID-- int", new
            {
                model.CurrentUserID,
                FormName = model.FormName == "" ? null : model.FormName ?? "",
                model.DepartmentInfo_ID
            });
        }

        public IEnumerable<PersonalReport> PersonelReport(long currentUserId)
        {
            var repo = new DapperRepo<PersonalReport, PersonalReport>(settings);
            // The id is formatted into the command text rather than bound as a parameter, so 42
            // gives EXEC Person.PersonelReport @CurrentUserId=42. The trailing -- int is an SQL
            // comment, and the value returned is actually a List.
            return repo.Query($@"EXEC Person.PersonelReport @CurrentUserId={currentUserId} -- int");
        }
    }
}
