/*
 * Carriers for attachment requests and results. Attachment holds the metadata that SaveAttachment
 * sends and the row shape that GetAttachments returns. AttFileBinary brings the upload as an
 * IFormFile with department and field ids, and AttFileOut returns stored bytes from GetFile.
 * AttachmentFile groups schema, table, metadata and upload in one object. AttKeyTable and
 * GetAttachment match the argument lists of DeleteAttachment and GetAttachments, and each Scema
 * and Table value is passed on as a procedure argument.
 */
using Microsoft.AspNetCore.Http;

namespace Calritra.Core.Domains.Models.Attachments
{
    public class Attachment
    {
        public int Id { get; set; }

        
        public string AttachmentTitle { get; set; }

        public string FilePath { get; set; }

        public int ReferenceId { get; set; }
       

        public int CurrentUserId { get; set; }

        
    }

    public class AttachmentFile 
    {
        public string Scema { get; set; }
        public string Table { get; set; }
        public string AttachmentTitle { get; set; }

        public string FilePath { get; set; }

        public int ReferenceId { get; set; }
        

        public int CurrentUserId { get; set; }

        public IFormFile RecordData { get; set; }
        
        public int DepartmentInfo_ID { get; set; }
        
        public int FieldID { get; set; }
    }

    public class AttFileBinary
    {
        public int Attachment_ID { get; set; }
        public int RecordID { get; set; }
        public IFormFile RecordData { get; set; }
        /// <summary>
        /// SaveAttachment takes the file name from RecordData.FileName, not from this property.
        /// </summary>
        public string FileName { get; set; }
        public int DepartmentInfo_ID { get; set; }
        public int FieldID { get; set; }
        public string CreateDate { get; set; }
    }
    public class AttFileOut
    {
        public int Attachment_ID { get; set; }
        public int RecordID { get; set; }
        public byte[] RecordData { get; set; }
        public string FileName { get; set; }
        public int DepartmentInfo_ID { get; set; }
        public int FieldID { get; set; }
        public string CreateDate { get; set; }
    }

    public class AttKeyTable
    {
        public string Scema { get; set; }
        public string Table { get; set; }
        public long AttId { get; set; }
    }

    public class GetAttachment
    {
        public long ReferenceId { get; set; }
        public string Scema { get; set; }
        public string Table { get; set; }
       
    }
}
