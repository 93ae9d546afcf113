/*
 * Fills person dropdowns by running Person.GetPersonsByFormName with the acting user, the form
 * name and the department. Each call opens its own connection through DapperRepo.
 */
using System.Collections.Generic;
using Calritra.Core.Domains.Helpers;
using Calritra.Core.Domains.Models.Controls;
using Calritra.Core.Domains.Models.Users;

namespace Calritra.Core.Domains.Repositories
{
    public class CommonRepo
    {
        private readonly AppSettings settings;

        public CommonRepo(AppSettings settings)
        {
            this.settings = settings;
        }

        public List<DropDown> GetPersonsByFormName(PersonDepartment model)
        {
            var repo = new DapperRepo<DropDown, DropDown>(settings);
            // FormName is rewritten before sending: "" goes as NULL, null goes as "", and any
            // other value, such as "Sales", goes unchanged.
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
    }
}
