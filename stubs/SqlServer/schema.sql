-- A stand-in for SQL Server's database: run by the stand-in at start on an in-memory SQLite
-- database. The schemas that the library names are attached databases, its tables have every
-- property of src/Entities as a column, and its procedures are SQLite text kept by name.
attach ':memory:' as Person;
attach ':memory:' as Generator;
attach ':memory:' as dbo;

create table Generator.ErrorLogs (ID integer primary key, Message, LogDate, LogTypeID, LogOwnerComponent,
    IsRead, PersonID, Details, TSCodeID, IsEditable, CreateDate, CreateUserID, IsDeleted, DepRowID, DepartmentInfo_ID);

create table Person.LansatiaRegisterLog (LansatiaRegisterLog_ID integer primary key, IsDeleted, IsEditable,
    CreateUserID, CreateDate, UpdateUserID, UpdateDate, RegisterCode, PersonInfo_ID, Mobile);

create table Person.PersonInfo (PersonInfo_ID integer primary key, IsDeleted, Name, Family, FatherName, NationalID,
    ShenasnameID, IsActivePerson, CreateUserID, UpdateUserID, CreateDate, TSCode, TSCodeID, IsEditable, MainAccount_ID,
    UpdateDate, RowStateColor, [Where], CompositName, CompositCoding, CompositID, CurrentLevel, ParentPersonInfo_ID,
    ProcessID, IsUser, IsSupervisor, IsTransporter, IsCollector, IsUserAnb, IsVisitor, IsEmployee, IsCourier, IsDriver,
    IsAccounter, IsSaleDirector, Installer, MISEmpCode, FullNameWithID, Mobile, Email, InOutFreeAllow, DepartmentInfo_ID);

create table Person.Users (Users_ID integer primary key, IsDeleted, UserName, UserPassword, Password, PasswordSalt,
    PasswordHash, PersonInfoID, WareHouseDef, UpdateUserID, CreateUserID, CreateDate, TSCodeID, DepCodeDef, MagnetCardNo,
    IsActive, Cashes_ID, IsEditable, SecurityLevels_ID, UpdateDate, DepartmentInfo_ID, DepRowID, LastChangePassword,
    PosLoginWithFinger, DestinationWarehouseLimit, FundMainAccount_ID, AssistPassWord, UserLevel);

create table dbo.Attachments (Attachment_ID integer primary key, Scema, TableName, AttachmentTitle, FilePath,
    ReferenceId, CurrentUserId, FileName, DepartmentInfo_ID, FieldID, RecordData, CreateDate);

create table Procedures (Name text primary key collate nocase, Body text not null);

insert into Procedures values ('dbo.AttachhmentInsert', '
insert into dbo.Attachments (Scema, TableName, AttachmentTitle, FilePath, ReferenceId, CurrentUserId, FileName,
    DepartmentInfo_ID, FieldID, RecordData, CreateDate)
values (@Scema, @TbaleName, @AttachmentTitle, @FilePath, @ReferenceId, @CurrentUserId, @FileName,
    @DepartmentInfo_ID, @FieldID, @RecordData, datetime(''now''));
select ''Ok'' as Result, ''Attachment '' || last_insert_rowid() || '' saved'' as Message;');

insert into Procedures values ('dbo.GetAttachments', '
select Attachment_ID as Id, AttachmentTitle, FilePath, ReferenceId, CurrentUserId from dbo.Attachments
where Scema = @Scema and TableName = @Table and ReferenceId = @ReferenceId order by Attachment_ID;');

insert into Procedures values ('dbo.GetAttachmentFiles', '
select Attachment_ID, ReferenceId as RecordID, RecordData, FileName, DepartmentInfo_ID, FieldID, CreateDate
from dbo.Attachments where Scema = @Scema and TableName = @Table and ReferenceId = @RecordID order by Attachment_ID;');

insert into Procedures values ('Lansatia.AttachmentDelete', '
delete from dbo.Attachments where Scema = @Scema and TableName = @TbaleName and Attachment_ID = @AttachmentId;
select case changes() when 0 then ''Attachment not found'' else ''Attachment deleted'' end as Message,
    case changes() when 0 then 400 else 200 end as Result, @AttachmentId as ResultValue;');

insert into Procedures values ('Person.GetPersonsByFormName', '
select Name || '' '' || Family as Label, PersonInfo_ID as Value from Person.PersonInfo
where DepartmentInfo_ID = @DepartmentInfo_ID and IsDeleted = 0 order by PersonInfo_ID;');

insert into Procedures values ('Person.PersonelReport', '
select PersonInfo_ID, Name, Family, Mobile from Person.PersonInfo where IsDeleted = 0 order by PersonInfo_ID;');
