/*
 * Writes an exception to Generator.ErrorLogs as one row holding the full ex.ToString() text, the
 * acting person's id and local-time stamps. Every other column gets its C# default.
 */
using System;
using System.Collections.Generic;
using Calritra.Core.Domains.Entities;
using Calritra.Core.Domains.Helpers;

namespace Calritra.Core.Domains.Repositories
{
    public class ExtentionsRepo
    {
        private readonly AppSettings settings;

        public ExtentionsRepo(AppSettings settings)
        {
            this.settings = settings;
        }
        public void SaveLogException(Exception ex, long PIId)
        {
            var erLog = new ErrorLogs
            {
                Message = ex.ToString(),
                CreateUserID = PIId,
                CreateDate = DateTime.Now,
                LogDate = DateTime.Now
            };
            var repo = new DapperRepo<ErrorLogs, object>(settings);
            repo.Insert(new List<ErrorLogs>() { erLog });
        }
    }
}
