-- The site's database (SQLite): every table of StageEntities and ZalteToQuestion, and the seed rows.
-- ./stage.sh start makes App_Data/stage.db from this file when it is absent.

-- StageEntities
CREATE TABLE MoMenu (
  Id INTEGER PRIMARY KEY AUTOINCREMENT,
  Name TEXT,
  Link TEXT,
  Des TEXT,
  Icon TEXT,
  Sort INT NOT NULL,
  ParentId INT NOT NULL,
  IsEnable BIT NOT NULL,
  CreateTime DATETIME NOT NULL,
  Operator INT NOT NULL,
  OperateTime DATETIME NOT NULL,
  IsMenu BIT NOT NULL
);
CREATE TABLE MoRole (
  Id INTEGER PRIMARY KEY AUTOINCREMENT,
  Name TEXT,
  Des TEXT,
  IsEnable BIT NOT NULL,
  CreateTime DATETIME NOT NULL,
  Operator INT NOT NULL,
  OperateTime DATETIME NOT NULL
);
CREATE TABLE MoRoleAndMenu (
  Id INTEGER PRIMARY KEY AUTOINCREMENT,
  RoleId INT NOT NULL,
  MenuId INT NOT NULL
);
CREATE TABLE MoUserAndRole (
  Id INTEGER PRIMARY KEY AUTOINCREMENT,
  UserId INT NOT NULL,
  RoleId INT NOT NULL
);
CREATE TABLE MoUserInfo (
  Id INTEGER PRIMARY KEY AUTOINCREMENT,
  UserName TEXT,
  UserPwd TEXT,
  Email TEXT,
  NickName TEXT,
  Tel TEXT,
  Sex BIT NOT NULL,
  Introduce TEXT,
  HeadPhoto TEXT,
  Birthday TEXT,
  Addr TEXT,
  Blog TEXT,
  Status INT NOT NULL,
  CreateTime DATETIME NOT NULL,
  Operator INT NOT NULL,
  OperateTime DATETIME NOT NULL
);
CREATE TABLE MoApiManager (
  ApiId INTEGER PRIMARY KEY AUTOINCREMENT,
  ApiName TEXT,
  ApiDes TEXT,
  Status INT NOT NULL,
  CreateTime DATETIME NOT NULL,
  ApiKeyId INT
);
CREATE TABLE MoApiRelation (
  Id INTEGER PRIMARY KEY AUTOINCREMENT,
  MaxNum INT NOT NULL,
  NowNum INT NOT NULL,
  CreateTime DATETIME NOT NULL,
  UserId INT NOT NULL,
  ApiId INT NOT NULL
);
CREATE TABLE MoApiUser (
  UserId INTEGER PRIMARY KEY AUTOINCREMENT,
  CompanyName TEXT,
  Tel TEXT,
  UserName TEXT,
  UserPwd TEXT,
  TokenKey TEXT,
  Ips TEXT,
  Status INT NOT NULL,
  CreateTime DATETIME NOT NULL
);
CREATE TABLE MoLog (
  LogId INTEGER PRIMARY KEY AUTOINCREMENT,
  FunName TEXT,
  UserIp TEXT,
  ServerIp TEXT,
  CreateTime DATETIME NOT NULL,
  LogContent TEXT
);

-- ZalteToQuestion
CREATE TABLE T_Subject (
  SubId INTEGER PRIMARY KEY AUTOINCREMENT,
  SubName TEXT NOT NULL,
  SubDes TEXT,
  Operator TEXT,
  OperatorId INT NOT NULL,
  OperateTime DATETIME NOT NULL,
  CreateTime DATETIME NOT NULL,
  Status INT NOT NULL
);
CREATE TABLE T_Question (
  QuId INTEGER PRIMARY KEY AUTOINCREMENT,
  SubId INT NOT NULL REFERENCES T_Subject (SubId),
  Title TEXT NOT NULL,
  Ntype INT NOT NULL,
  Status INT NOT NULL,
  IsRequire BIT NOT NULL,
  Sort INT NOT NULL,
  CreateTime DATETIME NOT NULL,
  OperateTime DATETIME NOT NULL,
  Operator TEXT,
  OperatorId INT NOT NULL,
  Score DECIMAL NOT NULL
);
CREATE TABLE T_Answer (
  AnsId INTEGER PRIMARY KEY AUTOINCREMENT,
  QuId INT NOT NULL REFERENCES T_Question (QuId),
  AnsTitle TEXT,
  Status INT NOT NULL,
  Sort INT NOT NULL,
  CreateTime DATETIME NOT NULL,
  OperateTime DATETIME NOT NULL,
  Operator TEXT,
  OperatorId INT NOT NULL,
  IsRight BIT NOT NULL
);
CREATE TABLE T_UserSubject (
  UserId INTEGER PRIMARY KEY,
  NickName TEXT,
  Phone TEXT,
  Email TEXT,
  Ip TEXT,
  SubId INT NOT NULL REFERENCES T_Subject (SubId),
  UseMinute INT NOT NULL,
  CreateTime DATETIME NOT NULL
);
CREATE TABLE T_UserQuestion (
  UserQuId INTEGER PRIMARY KEY,
  UserId INT NOT NULL REFERENCES T_UserSubject (UserId),
  QuId INT NOT NULL REFERENCES T_Question (QuId)
);
CREATE TABLE T_UserAnswer (
  Id INTEGER PRIMARY KEY AUTOINCREMENT,
  UserId INT NOT NULL REFERENCES T_UserSubject (UserId),
  UserQuId INT NOT NULL REFERENCES T_UserQuestion (UserQuId),
  AnsContent TEXT
);
CREATE TABLE T_Autokey (
  AutoId INTEGER PRIMARY KEY AUTOINCREMENT,
  TbName TEXT NOT NULL,
  KeyId INTEGER NOT NULL
);

-- Staff user admin, password 123456 (stored as Md5Extend.GetMd5Hash makes it), with a role and its menus.
INSERT INTO MoUserInfo VALUES (1, 'admin', 'e10adc3949ba59abbe56e057f20f883e', 'admin@localhost', '管理员', '', 1, '', '', '', '', '', 1, '2024-01-01 00:00:00', 1, '2024-01-01 00:00:00');
INSERT INTO MoRole VALUES (1, '问卷管理员', '管理问卷', 1, '2024-01-01 00:00:00', 1, '2024-01-01 00:00:00');
INSERT INTO MoUserAndRole VALUES (1, 1, 1);
INSERT INTO MoMenu VALUES (1, '问卷管理', '', '问卷', 'fa-list', 1, 0, 1, '2024-01-01 00:00:00', 1, '2024-01-01 00:00:00', 1);
INSERT INTO MoMenu VALUES (2, '科目管理', '/Subject/Index', '问卷和题库科目', 'fa-pencil-square-o', 1, 1, 1, '2024-01-01 00:00:00', 1, '2024-01-01 00:00:00', 1);
-- The Question pages need the subject they belong to: reached from the subject list, their entry is a link only (IsMenu 0).
INSERT INTO MoMenu VALUES (3, '题目管理', '/Question/Index', '科目的题目', 'fa-list-alt', 2, 1, 1, '2024-01-01 00:00:00', 1, '2024-01-01 00:00:00', 0);
INSERT INTO MoMenu VALUES (4, '问卷统计', '/Question/QuestionCharts', '停用的菜单', 'fa-tachometer', 3, 1, 0, '2024-01-01 00:00:00', 1, '2024-01-01 00:00:00', 1);
INSERT INTO MoRoleAndMenu VALUES (1, 1, 1), (2, 1, 2), (3, 1, 3), (4, 1, 4);

-- API user demo_user, password your_password, token key your_token_key, allowed each of the five APIs.
INSERT INTO MoApiUser VALUES (1, '本机', '', 'demo_user', '1060b7b46a3bd36b3a0d66e0127d0517', 'your_token_key', '127.0.0.1', 1, '2024-01-01 00:00:00');
INSERT INTO MoApiManager VALUES (1, '文字验证码', 'weldarex/WenZiValidateCode', 1, '2024-01-01 00:00:00', 1),
  (2, '图片验证码', 'weldarex/TuPianValidateCode', 1, '2024-01-01 00:00:00', 2),
  (3, '天气情况', 'weldarex/GetWeather', 1, '2024-01-01 00:00:00', 3),
  (4, 'IP定位', 'weldarex/GetCityByIP', 1, '2024-01-01 00:00:00', 4),
  (5, '生成二维码', 'weldarex/Create2WeiMa', 1, '2024-01-01 00:00:00', 5);
INSERT INTO MoApiRelation VALUES (1, 100000, 0, '2024-01-01 00:00:00', 1, 1), (2, 100000, 0, '2024-01-01 00:00:00', 1, 2),
  (3, 100000, 0, '2024-01-01 00:00:00', 1, 3), (4, 100000, 0, '2024-01-01 00:00:00', 1, 4), (5, 100000, 0, '2024-01-01 00:00:00', 1, 5);

-- Keys of the survey answers, and one published survey of admin's.
INSERT INTO T_Autokey VALUES (1, 'T_UserSubject', 1), (2, 'T_UserQuestion', 1);
INSERT INTO T_Subject VALUES (1, '网站体验调查', '说说你对本站的看法', 'admin', 1, '2024-01-01 00:00:00', '2024-01-01 00:00:00', 1);
INSERT INTO T_Question VALUES (1, 1, '你是从哪里知道本站的？', 1, 1, 1, 1, '2024-01-01 00:00:00', '2024-01-01 00:00:00', 'admin', 1, 0),
  (2, 1, '你常用本站的哪些功能？', 2, 1, 0, 2, '2024-01-01 00:00:00', '2024-01-01 00:00:00', 'admin', 1, 0),
  (3, 1, '你对本站有什么建议？', 3, 1, 0, 3, '2024-01-01 00:00:00', '2024-01-01 00:00:00', 'admin', 1, 0);
INSERT INTO T_Answer VALUES (1, 1, '搜索引擎', 1, 1, '2024-01-01 00:00:00', '2024-01-01 00:00:00', 'admin', 1, 0),
  (2, 1, '朋友推荐', 1, 2, '2024-01-01 00:00:00', '2024-01-01 00:00:00', 'admin', 1, 0),
  (3, 1, '博客文章', 1, 3, '2024-01-01 00:00:00', '2024-01-01 00:00:00', 'admin', 1, 0),
  (4, 2, '博客列表', 1, 1, '2024-01-01 00:00:00', '2024-01-01 00:00:00', 'admin', 1, 0),
  (5, 2, '抢衣服', 1, 2, '2024-01-01 00:00:00', '2024-01-01 00:00:00', 'admin', 1, 0),
  (6, 2, '验证码', 1, 3, '2024-01-01 00:00:00', '2024-01-01 00:00:00', 'admin', 1, 0),
  (7, 2, '二维码', 1, 4, '2024-01-01 00:00:00', '2024-01-01 00:00:00', 'admin', 1, 0);
