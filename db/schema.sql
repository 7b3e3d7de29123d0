-- SiteBuilder schema (SQLite): the tables and columns the code reads and writes.
-- Bilingual tables X_cn / X_en hold the language columns, keyed by XID_1 and SiteID_1.
create table tbl_Site (
  SiteID integer primary key, DomainName varchar(255), DomainName2 varchar(255), Status integer default 0,
  Skin varchar(50), SN varchar(255), fSNProd varchar(255), fIDProd integer default 0, ExTime datetime,
  OriDN varchar(255), SNCrTime datetime, Logo varchar(255), Banner varchar(255),
  UseCustomTop integer default 0, UseCustomFoot integer default 0, Tel varchar(50), SmtpMail varchar(100),
  PostCode varchar(20), ICP varchar(50), WebCallID integer default 0, WebCallColor varchar(20),
  LoginSign varchar(100), SmsUserID varchar(50), SmsPassword varchar(50), DemoSite integer default 0);
create table tbl_Site_cn (SiteID_1 integer primary key, SiteName varchar(100), Company varchar(100), Address varchar(255), Keyword varchar(255));
create table tbl_Site_en (SiteID_1 integer primary key, SiteName varchar(100), Company varchar(100), Address varchar(255), Keyword varchar(255));
create table tbl_SiteAdmin (
  AdminID integer primary key, SiteID integer, UserName varchar(50), Password varchar(100),
  RealName varchar(50), Perms varchar(255), Status integer default 1, LastLogin datetime);
create table tbl_Skin (SkinID varchar(50) primary key, SkinName varchar(50), SkinType integer default 1, Mark varchar(100));
create table tbl_SinglePage (PageID integer primary key, SiteID integer, PageType integer);
create table tbl_SinglePage_cn (PageID_1 integer primary key, SiteID_1 integer, Title varchar(100), Content text);
create table tbl_SinglePage_en (PageID_1 integer primary key, SiteID_1 integer, Title varchar(100), Content text);
create table tbl_Cert (CertID integer primary key, SiteID integer, CertType integer);
create table tbl_Cert_cn (CertID_1 integer primary key, SiteID_1 integer, Title varchar(100));
create table tbl_Cert_en (CertID_1 integer primary key, SiteID_1 integer, Title varchar(100));
create table tbl_Counter (SiteID integer primary key, Other text);
create table tbl_Modules (
  ModuleID integer primary key, SiteID integer, ModuleType varchar(50), Title varchar(100), Title_en varchar(100),
  Location varchar(50), ShowUrl varchar(255), ShowOrder integer default 0, ShowTitle integer default 1,
  Border integer default 0, Publish integer default 1, Params text);
create table tbl_Links (LinkID integer primary key, SiteID integer, LinkType integer default 0, Title varchar(100), Url varchar(255), ShowOrder integer default 0);
create table tbl_DownClass (ClassID integer primary key, SiteID integer, ParentID integer default 0, ShowOrder integer default 0);
create table tbl_DownClass_cn (ClassID_1 integer primary key, SiteID_1 integer, ClassName varchar(100));
create table tbl_DownClass_en (ClassID_1 integer primary key, SiteID_1 integer, ClassName varchar(100));
create table tbl_Down (DownID integer primary key, SiteID integer, ClassID integer, Status integer default 1, FileUrl varchar(255));
create table tbl_Down_cn (DownID_1 integer primary key, SiteID_1 integer, Title varchar(100));
create table tbl_Down_en (DownID_1 integer primary key, SiteID_1 integer, Title varchar(100));
create table tbl_Product (ProductID integer primary key, SiteID integer, Price decimal(10,2));
create table tbl_Product_cn (ProductID_1 integer primary key, SiteID_1 integer, ProductName varchar(100));
create table tbl_Product_en (ProductID_1 integer primary key, SiteID_1 integer, ProductName varchar(100));
