-- 全文缓存：下载过的论文PDF及其本地文件名
create table db_Cnki (nvcPaperTitle nvarchar(100), nvcAuthor nvarchar(50), nvcInstitute nvarchar(200), nvcLink nvarchar(200), nvcFileName nvarchar(100), dtmDownloadTime datetime);
create table db_Sinomed (nvcPaperTitle nvarchar(100), nvcLink nvarchar(200), nvcFileName nvarchar(100), dtmDownloadTime datetime);
create table db_WanFang (nvcPaperTitle nvarchar(100), nvcAuthor nvarchar(50), nvcInstitute nvarchar(200), nvcLink nvarchar(200), nvcFileName nvarchar(100), dtmDownloadTime datetime);
