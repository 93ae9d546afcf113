/*
 * Saves, lists, fetches and deletes file attachments through stored procedures, and each call
 * opens its own connection through a DapperRepo built from the shared AppSettings. Every call
 * passes a schema name and a table name to the procedure as arguments. Saving buffers the whole
 * upload in memory and reads its status back from output parameters. Delete returns the
 * procedure's own result rows, while listing and file fetch map rows by column name onto
 * Attachment and AttFileOut.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Dapper;
using Calritra.Core.Domains.CustomActionResult;
using Calritra.Core.Domains.Helpers;
using Calritra.Core.Domains.Models.Attachments;

namespace Calritra.Core.Domains.Repositories
{
    public class AttachmentRepo
    {
        private readonly AppSettings settings;

        public AttachmentRepo(AppSettings settings)
        {
            this.settings = settings;

        }

        public List<TjResultSql> SaveAttachment(string Scema, string Table, Attachment attachment, AttFileBinary attFile)
        {
            var ms = new MemoryStream();
            // RecordData must be non-null, and the whole upload is copied into memory so it can go
            // to the database as one binary value.
            attFile.RecordData.CopyTo(ms);

            DynamicParameters parameters = new DynamicParameters();

            parameters.Add("@Scema", Scema);
            // Stored-procedure parameters bind by name, so this spelling must stay identical to
            // the procedure's declaration; DeleteAttachment uses the same spelling.
            parameters.Add("@TbaleName", Table);
            parameters.Add("@CurrentUserId", attachment.CurrentUserId);
            parameters.Add("@AttachmentTitle", attachment.AttachmentTitle);
            parameters.Add("@FilePath", attachment.FilePath);
            parameters.Add("@ReferenceId", attachment.ReferenceId);
            parameters.Add("@FileName", attFile.RecordData.FileName);
            parameters.Add("@DepartmentInfo_ID", attFile.DepartmentInfo_ID);
            parameters.Add("@FieldID", attFile.FieldID);
            parameters.Add("@RecordData", ms.ToArray(), DbType.Binary);
            // The two output parameters are sized to 256 characters, and their values can only be
            // read after ExecuteProcedure returns.
            parameters.Add("@Result", dbType: DbType.String, direction: ParameterDirection.Output, size: 256);
            parameters.Add("@Message", dbType: DbType.String, direction: ParameterDirection.Output, size: 256);

            var repo = new DapperRepo<TjResultSql,DynamicParameters>(settings);

            repo.ExecuteProcedure("dbo.AttachhmentInsert", parameters);

            return new List<TjResultSql>()
            {
                new TjResultSql()
                { 
                    // Result goes through ToTjResult, so a null or unrecognised status is reported
                    // as Error, and the list always holds exactly this one entry.
                    Message = parameters.Get<string>("@Message"),
                    Result =  parameters.Get<string>("@Result").ToTjResult()
                }
            };
        }

        /// <summary>
        /// Unlike the other calls, this procedure is in the Lansatia schema. Its result rows are
        /// returned as they are.
        /// </summary>
        public List<TjResultSql> DeleteAttachment(string scema, string table,long attId)
        {
            // Dapper binds the anonymous object's property names to the @ placeholders in the EXEC
            // text, so the two sets of names must match.
            var repo = new DapperRepo<TjResultSql, TjResultSql>(settings);
            return repo.Query(@"EXEC Lansatia.AttachmentDelete
    @Scema=@Scema,      -- varchar(250)
    @TbaleName=@TbaleName,  -- varchar(250)
    @AttachmentId=@AttachmentId -- int", new { Scema = scema, TbaleName = table, AttachmentId = attId });
        }

        public List<Attachment> GetAttachments(string scema, string table, long referenceId)
        {
            var repo = new DapperRepo<Attachment, Attachment>(settings);
            // Rows map onto Attachment by column name; columns without a matching property are
            // ignored, and properties without a column keep their defaults.
            return repo.Query(@"EXEC dbo.GetAttachments
    @Scema=@Scema,     -- varchar(256)
    @Table=@Table,     -- varchar(256)
    @ReferenceId=@ReferenceId -- bigint", new { Scema = scema, Table = table, ReferenceId = referenceId });
        }

        public List<AttFileOut> GetFile(string scema,string table ,long recordId )
        {
            var repo = new DapperRepo<AttFileOut,AttFileOut >(settings);
            // Each AttFileOut carries the stored bytes in RecordData, and an id with no rows gives
            // an empty list rather than null.
            return repo.Query(@"EXEC  dbo.GetAttachmentFiles
    @Scema=@Scema,     -- varchar(256)
    @Table=@Table,     -- varchar(256)
    @RecordID=@RecordID -- bigint", new { Scema = scema, Table = table, RecordID = recordId });
            
        }
    }
}
