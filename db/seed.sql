-- SiteBuilder seed: one site bound to localhost (active, no SN, its term long past), its admins, the skins.
-- Passwords are stored as the login page checks them: Cryptography.RC2Encrypt.
insert into tbl_Site (SiteID, DomainName, DomainName2, Status, Skin, SN, fSNProd, fIDProd, ExTime, Logo, Banner, Tel, SmtpMail, PostCode, ICP, SmsUserID, SmsPassword)
  values (1, 'localhost', 'localhost', 3, 'default', '', '', 3104, '2001-01-01 00:00:00', 'logo.gif', 'banner.jpg', '010-12345678', 'info@site.example', '100000', 'ICP-000000', 'sitebuilder', 'sms-pass');
insert into tbl_Site_cn values (1, '示例企业网站', '示例科技有限公司', '北京市海淀区示例路1号', '示例,企业');
insert into tbl_Site_en values (1, 'Sample Company Site', 'Sample Technology Co., Ltd.', '1 Sample Road, Beijing', 'sample,company');
-- admin / sitebuilder (all rights); editor / editor (inactive)
insert into tbl_SiteAdmin (AdminID, SiteID, UserName, Password, RealName, Perms, Status)
  values (1, 1, 'admin', 'zSntm+KvuOx+wQWorIpb2A==', '管理员', 'SysAdm', 1);
insert into tbl_SiteAdmin (AdminID, SiteID, UserName, Password, RealName, Perms, Status)
  values (2, 1, 'editor', 'BcgK6bygIgo=', '编辑', 'EditorAdm', 0);
-- Mark: RC2Encrypt("default_1"), a paid skin
insert into tbl_Skin values ('default', '默认模板', 1, 'ABxx9eymtZ5WOt0KveyWOw==');
-- single pages (PageType: Constants.PageType), certificates (CertType), counter, friend links
insert into tbl_SinglePage values (1, 1, 6), (2, 1, 7), (3, 1, 8), (4, 1, 9), (5, 1, 13);
insert into tbl_SinglePage_cn values (1, 1, '公司简介', '示例科技成立于2001年。'), (2, 1, '联系方式', '电话 010-12345678'),
  (3, 1, '企业文化', '诚信 创新'), (4, 1, '组织机构', '总经理 - 各部门'), (5, 1, '人才招聘', '');
insert into tbl_SinglePage_en values (1, 1, 'About', 'Founded in 2001.'), (2, 1, 'Contact', 'Tel 010-12345678'),
  (3, 1, 'Culture', 'Honesty'), (4, 1, 'Organization', 'Manager - departments'), (5, 1, 'Jobs', '');
insert into tbl_Cert values (1, 1, 1);
insert into tbl_Cert_cn values (1, 1, '营业执照');
insert into tbl_Cert_en values (1, 1, 'Business licence');
insert into tbl_Counter values (1, '<!-- counter of site 1 -->');
insert into tbl_Links values (1, 1, 0, '合作伙伴甲', 'http://partner-a.example/', 1), (2, 1, 1, '合作伙伴乙', 'http://partner-b.example/', 2);
-- downloads: class 1 with subclass 2, class 3; download 4 is hidden (Status 0)
insert into tbl_DownClass values (1, 1, 0, 1), (2, 1, 1, 1), (3, 1, 0, 2);
insert into tbl_DownClass_cn values (1, 1, '软件下载'), (2, 1, '驱动程序'), (3, 1, '文档资料');
insert into tbl_DownClass_en values (1, 1, 'Software'), (2, 1, 'Drivers'), (3, 1, 'Documents');
insert into tbl_Down values (1, 1, 1, 1, '/comdata/1/down/setup.zip'), (2, 1, 2, 1, '/comdata/1/down/driver.zip'),
  (3, 1, 3, 1, '/comdata/1/down/manual.pdf'), (4, 1, 1, 0, '/comdata/1/down/old.zip');
insert into tbl_Down_cn values (1, 1, '安装程序'), (2, 1, '网卡驱动'), (3, 1, '使用手册'), (4, 1, '旧版程序');
insert into tbl_Down_en values (1, 1, 'Setup'), (2, 1, 'Network driver'), (3, 1, 'Manual'), (4, 1, 'Old setup');
-- page modules: one of each type; ShowUrl 'ALL', a page type ('ALL_News') or MD5 of one page
insert into tbl_Modules (ModuleID, SiteID, ModuleType, Title, Title_en, Location, ShowUrl, ShowOrder, ShowTitle, Publish, Params) values
 (1, 1, 'ModuleImage', '横幅', 'Banner', 'Banner', 'ALL', 1, 0, 1, '<Params><Src>comdata/1/banner.swf</Src><Url></Url><UrlTarget>_blank</UrlTarget><ExpandAttr>align="center"</ExpandAttr></Params>'),
 (2, 1, 'ModuleText', '网站公告', 'Notice', 'Left', 'ALL', 1, 1, 1, '<Params><Text><![CDATA[<p>$[Title]：新品上市</p>]]></Text><Text_en><![CDATA[<p>$[Title]: new products</p>]]></Text_en></Params>'),
 (3, 1, 'ModuleUserLogin', '会员登录', 'Members', 'Left', 'ALL', 2, 1, 1, '<Params><ShowMode>0</ShowMode></Params>'),
 (4, 1, 'ModuleDownSearch', '下载搜索', 'Find downloads', 'Left', 'ALL', 3, 1, 1, '<Params><ShowClass>1</ShowClass><ShowMode>1</ShowMode></Params>'),
 (5, 1, 'ModuleQRCode', '二维码', 'QR code', 'Left', 'ALL', 4, 1, 1, '<Params><ImagePath>/comdata/1/qrcode.png</ImagePath><Text>扫码访问</Text><Text_en>Scan to visit</Text_en><Url>http://localhost/</Url></Params>'),
 (6, 1, 'ModuleShopCart', '购物车', 'Cart', 'Left', 'ALL', 5, 1, 1, '<Params></Params>'),
 (7, 1, 'ModuleAbout', '关于我们', 'About us', 'Main', 'ALL', 1, 1, 1, '<Params><Intro>1</Intro><Contact>2</Contact><Culture>3</Culture><Link>1</Link></Params>'),
 (8, 1, 'ModuleDownCls', '下载分类', 'Download classes', 'Main', 'ALL', 2, 1, 1, '<Params><ClassID>0</ClassID><ShowSub>1</ShowSub><Target>_blank</Target></Params>'),
 (9, 1, 'ModuleDownList', '软件下载', 'Software', 'Main', 'ALL', 3, 1, 1, '<Params><ClassID>1</ClassID><ShowNum>2</ShowNum><ShowPager>1</ShowPager><ShowMoreLink>1</ShowMoreLink><Target>_blank</Target></Params>'),
 (10, 1, 'ModuleLinkList', '友情链接', 'Links', 'Main', 'ALL', 4, 1, 1, '<Params><Type>-1</Type><ShowNum>5</ShowNum><ShowMoreLink>1</ShowMoreLink></Params>'),
 (11, 1, 'ModuleMap', '公司地图', 'Map', 'Main', 'ALL', 5, 1, 1, '<Params><LocalID></LocalID><Width>400</Width><Height>300</Height></Params>'),
 (12, 1, 'ModuleSlides', '图片轮播', 'Slides', 'Main', 'ALL', 6, 1, 1, '<Params><Slides><![CDATA[<item><link>/product.aspx?id=1</link><image>/comdata/1/slide1.jpg</image><title>新品一</title></item><item><link>/product.aspx?id=2</link><image>/comdata/1/slide2.jpg</image><title>新品二</title></item>]]></Slides><Transform>mF_fancy</Transform><Width>600</Width><Height>200</Height></Params>'),
 (13, 1, 'ModuleVideo', '企业视频', 'Video', 'Main', 'ALL', 7, 1, 1, '<Params><Src>/comdata/1/intro.flv</Src><Width>400</Width><Height>300</Height></Params>'),
 (14, 1, 'ModuleContainer', '两栏容器', 'Columns', 'Main', 'ALL', 8, 0, 1, '<Params><Columns>2</Columns><Type>0</Type><SubContainer>width:50%&amp;width:50%</SubContainer></Params>'),
 (15, 1, 'ModuleText', '容器左栏', 'Left column', 'Sub_14_1', 'ALL', 1, 1, 1, '<Params><Text>容器中的文字</Text><Text_en>Text in a column</Text_en></Params>'),
 (16, 1, 'ModuleText', '首页专属', 'Home only', 'Main', 'c21fea23290381875aec3ed34a22dd94', 9, 1, 1, '<Params><Text>只在首页显示</Text><Text_en>Only on the home page</Text_en></Params>'),
 (17, 1, 'ModuleText', '新闻页专属', 'News only', 'Main', '1952df0b93aca3d498e251268ec748fa', 10, 1, 1, '<Params><Text>只在新闻页显示</Text><Text_en>Only on the news page</Text_en></Params>'),
 (18, 1, 'ModuleText', '新闻类页面', 'News pages', 'Main', 'ALL_News', 11, 1, 1, '<Params><Text>新闻类页面显示</Text><Text_en>On news pages</Text_en></Params>'),
 (19, 1, 'ModuleText', '未发布', 'Draft', 'Main', 'ALL', 12, 1, 0, '<Params><Text>草稿模块</Text><Text_en>Draft</Text_en></Params>');
-- products for the shop cart
insert into tbl_Product values (1, 1, 12.5), (2, 1, 100), (3, 1, 0.5);
insert into tbl_Product_cn values (1, 1, '钢管'), (2, 1, '钢板'), (3, 1, '螺丝');
insert into tbl_Product_en values (1, 1, 'Steel pipe'), (2, 1, 'Steel plate'), (3, 1, 'Screw');
