-- SiteBuilder seed: one site bound to localhost (active, no SN, its term long past), its admins, the skins.
-- Passwords are stored as the login page checks them: Cryptography.RC2Encrypt.
insert into tbl_Site (SiteID, DomainName, DomainName2, Status, Skin, SN, fSNProd, fIDProd, ExTime, Logo, Banner, Tel, SmtpMail, PostCode, ICP)
  values (1, 'localhost', 'localhost', 3, 'default', '', '', 3104, '2001-01-01 00:00:00', 'logo.gif', 'banner.jpg', '010-12345678', 'info@site.example', '100000', 'ICP-000000');
insert into tbl_Site_cn values (1, '示例企业网站', '示例科技有限公司', '北京市海淀区示例路1号', '示例,企业');
insert into tbl_Site_en values (1, 'Sample Company Site', 'Sample Technology Co., Ltd.', '1 Sample Road, Beijing', 'sample,company');
-- admin / sitebuilder (all rights); editor / editor (inactive)
insert into tbl_SiteAdmin (AdminID, SiteID, UserName, Password, RealName, Perms, Status)
  values (1, 1, 'admin', 'zSntm+KvuOx+wQWorIpb2A==', '管理员', 'SysAdm', 1);
insert into tbl_SiteAdmin (AdminID, SiteID, UserName, Password, RealName, Perms, Status)
  values (2, 1, 'editor', 'BcgK6bygIgo=', '编辑', 'EditorAdm', 0);
-- Mark: RC2Encrypt("default_1"), a paid skin; RC2Encrypt("free_0"), a free one
insert into tbl_Skin values ('default', '默认模板', 1, 'ABxx9eymtZ5WOt0KveyWOw==');
insert into tbl_Skin values ('free', '免费模板', 1, '9WGZ7tc5KaI=');
