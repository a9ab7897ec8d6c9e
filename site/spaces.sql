-- Schema of the spaces site for MariaDB/MySQL: the tables, views, the f_UserRoles function and the
-- stored procedures that Spaces.Data.MySqlDataProvider (007_SpacesData) calls, with the rows a new
-- site needs. Load it into an empty database: mariadb dbname < spaces.sql
-- Server settings the provider's SQL needs: lower_case_table_names=1, utf8mb4, no ONLY_FULL_GROUP_BY.
-- Column types follow the casts of the DataHelp loaders: (int) -> INT, (bool) -> TINYINT(1),
-- (byte) -> TINYINT UNSIGNED, (long) -> BIGINT, (DateTime) -> DATETIME NOT NULL, byte[] -> BLOB.
-- Inside the procedures the parameters carry the column names, so every column is written with
-- its table alias; procedures that make a row SELECT its id, which the provider reads.

SET NAMES utf8mb4;
SET FOREIGN_KEY_CHECKS = 0;

-- ------------------------------------------------------------------ users / config / groups
CREATE TABLE IF NOT EXISTS users (
  Account        VARCHAR(50)  NOT NULL,
  Username       VARCHAR(50)  NOT NULL,
  Password       VARCHAR(100) NOT NULL,
  Email          VARCHAR(100) NOT NULL DEFAULT '',
  NickName       VARCHAR(50)  NOT NULL DEFAULT '',
  Gender         INT          NOT NULL DEFAULT 0,
  Country        VARCHAR(100) NULL,
  State          VARCHAR(255) NULL,
  City           VARCHAR(50)  NULL,
  Address        VARCHAR(255) NULL,
  Phone          VARCHAR(50)  NULL,
  IDNumber       VARCHAR(20)  NULL,
  Birthday       DATETIME     NULL,
  Question       VARCHAR(255) NULL,
  Answer         VARCHAR(255) NULL,
  RegIP          VARCHAR(50)  NULL,
  LastIP         VARCHAR(50)  NULL,
  Created        DATETIME     NOT NULL DEFAULT CURRENT_TIMESTAMP,
  DateLastLogin  DATETIME     NOT NULL DEFAULT CURRENT_TIMESTAMP,
  Recommend      VARCHAR(50)  NULL,
  Active         TINYINT(1)   NOT NULL DEFAULT 1,
  PRIMARY KEY (Account),
  UNIQUE KEY ux_users_username (Username)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS user_group (
  GroupID       INT          NOT NULL AUTO_INCREMENT,
  GroupName     VARCHAR(50)  NOT NULL,
  TotalSize     INT          NOT NULL DEFAULT 0,
  MonthPrice    INT          NOT NULL DEFAULT 0,
  DomainBind    TINYINT(1)   NOT NULL DEFAULT 0,
  DefaultGroup  TINYINT(1)   NOT NULL DEFAULT 0,
  Active        TINYINT(1)   NOT NULL DEFAULT 1,
  PRIMARY KEY (GroupID)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS user_userconfig (
  Account           VARCHAR(50)   NOT NULL,
  GroupID           INT           NOT NULL DEFAULT 0,
  Title             VARCHAR(255)  NULL,
  Description       TEXT          NULL,
  AvatarImage       VARCHAR(255)  NULL,
  Theme             VARCHAR(50)   NULL,
  Language          VARCHAR(50)   NULL,
  Layout            MEDIUMBLOB    NULL,
  GuestLimits       VARCHAR(20)   NOT NULL DEFAULT 'LR',
  Encoding          INT           NOT NULL DEFAULT 0,
  Server            VARCHAR(1000) NULL,
  FriendSet         INT           NOT NULL DEFAULT 1,
  Permission        INT           NOT NULL DEFAULT 0,
  Timezone          INT           NOT NULL DEFAULT 0,
  DateFormat        VARCHAR(50)   NOT NULL DEFAULT '',
  TimeFormat        VARCHAR(255)  NOT NULL DEFAULT '',
  DisabledComment   TINYINT(1)    NULL DEFAULT 0,
  ShowCommentCount  INT           NOT NULL DEFAULT 10,
  ShowPostCount     INT           NOT NULL DEFAULT 10,
  PostShowMode      INT           NULL,
  EnableAlbum       TINYINT(1)    NOT NULL DEFAULT 1,
  EnableBlog        TINYINT(1)    NOT NULL DEFAULT 1,
  EnableDisk        TINYINT(1)    NOT NULL DEFAULT 1,
  EnableMusic       TINYINT(1)    NOT NULL DEFAULT 1,
  EnableVideo       TINYINT(1)    NOT NULL DEFAULT 1,
  Created           DATETIME      NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (Account),
  KEY ix_uc_group (GroupID)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- ------------------------------------------------------------------ blog
CREATE TABLE IF NOT EXISTS blog_config (
  BlogID   INT          NOT NULL AUTO_INCREMENT,
  Account  VARCHAR(50)  NOT NULL,
  PRIMARY KEY (BlogID),
  UNIQUE KEY ux_blog_config_account (Account)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS blog_content (
  ID              INT          NOT NULL AUTO_INCREMENT,
  BlogID          INT          NOT NULL,
  ParentID        INT          NOT NULL DEFAULT 0,
  PostType        INT          NOT NULL DEFAULT 1,
  Title           VARCHAR(255) NOT NULL DEFAULT '',
  TitleUrl        VARCHAR(255) NOT NULL DEFAULT '',
  SourceName      VARCHAR(255) NULL,
  `Text`          LONGTEXT     NULL,
  Author          VARCHAR(255) NOT NULL DEFAULT '',
  Tags            VARCHAR(255) NULL,
  EnableComment   TINYINT(1)   NOT NULL DEFAULT 1,
  Hidden          TINYINT(1)   NOT NULL DEFAULT 0,
  Price           INT          NOT NULL DEFAULT 0,
  MaxRankNum      INT          NOT NULL DEFAULT 0,   -- the blog list's stars: kept by tbl_rank's triggers
  WebCount        INT          NOT NULL DEFAULT 0,
  AggCount        INT          NOT NULL DEFAULT 0,
  FeedBackCount   INT          NOT NULL DEFAULT 0,
  DateAdded       DATETIME     NOT NULL DEFAULT CURRENT_TIMESTAMP,
  DateUpdated     DATETIME     NOT NULL DEFAULT CURRENT_TIMESTAMP,
  WebLastUpdated  DATETIME     NOT NULL DEFAULT CURRENT_TIMESTAMP,
  AggLastUpdated  DATETIME     NULL,
  PRIMARY KEY (ID),
  KEY ix_bc_blog (BlogID, PostType),
  KEY ix_bc_parent (ParentID)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS blog_categories (
  CategoryID    INT               NOT NULL AUTO_INCREMENT,
  BlogID        INT               NOT NULL,
  Title         VARCHAR(255)      NOT NULL,
  Active        TINYINT(1)        NOT NULL DEFAULT 1,
  CategoryType  TINYINT UNSIGNED  NOT NULL DEFAULT 0,
  Description   TEXT              NULL,
  ParentID      INT               NULL,
  PRIMARY KEY (CategoryID),
  KEY ix_cat_blog (BlogID)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS blog_links (
  LinkID      INT         NOT NULL AUTO_INCREMENT,
  BlogID      INT         NOT NULL DEFAULT 0,
  CategoryID  INT         NOT NULL,
  PostID      INT         NOT NULL,
  Active      TINYINT(1)  NOT NULL DEFAULT 1,
  NewWindow   TINYINT(1)  NOT NULL DEFAULT 0,
  Updated     DATETIME    NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (LinkID),
  KEY ix_links_post (PostID),
  KEY ix_links_cat (CategoryID)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- ------------------------------------------------------------------ tags
CREATE TABLE IF NOT EXISTS tbl_tags (
  TagID        INT           NOT NULL AUTO_INCREMENT,
  TagName      VARCHAR(100)  NOT NULL,
  DateCreated  DATETIME      NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (TagID),
  UNIQUE KEY ux_tags_name (TagName)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS tbl_entitytotag (
  TagID        INT       NOT NULL,
  EntityID     INT       NOT NULL,
  TagType      INT       NOT NULL,
  DateCreated  DATETIME  NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (TagID, EntityID, TagType),
  KEY ix_e2t_entity (EntityID, TagType)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- ------------------------------------------------------------------ net disk
CREATE TABLE IF NOT EXISTS netdisk_directory (
  DirectoryID  INT            NOT NULL AUTO_INCREMENT,
  Account      VARCHAR(50)    NOT NULL,
  Directory    VARCHAR(255)   NOT NULL,
  ParentID     INT            NOT NULL DEFAULT 0,
  Attribute    INT            NOT NULL DEFAULT 1,
  Password     VARCHAR(255)   NOT NULL DEFAULT '',
  Description  VARCHAR(1000)  NOT NULL DEFAULT '',
  Limits       VARCHAR(10)    NOT NULL DEFAULT '',
  Created      DATETIME       NOT NULL DEFAULT CURRENT_TIMESTAMP,
  Updated      DATETIME       NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (DirectoryID),
  KEY ix_dir_account (Account),
  KEY ix_dir_parent (ParentID)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS netdisk_resource (
  FileID       INT           NOT NULL AUTO_INCREMENT,
  DirectoryID  INT           NOT NULL,
  Attribute    INT           NOT NULL DEFAULT 1,
  SourceName   VARCHAR(255)  NOT NULL,
  Name         VARCHAR(255)  NOT NULL,
  Description  TEXT          NULL,
  FileSize     INT           NOT NULL DEFAULT 0,
  Hits         INT           NOT NULL DEFAULT 0,
  Price        INT           NOT NULL DEFAULT 0,
  Tags         VARCHAR(255)  NULL,
  Created      DATETIME      NOT NULL DEFAULT CURRENT_TIMESTAMP,
  Updated      DATETIME      NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (FileID),
  KEY ix_res_dir (DirectoryID)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS netdisk_filekey (
  FileKey    VARCHAR(50)   NOT NULL,
  Account    VARCHAR(255)  NOT NULL,
  FileID     INT           NOT NULL,
  DownCount  INT           NOT NULL DEFAULT 0,
  EndTime    DATETIME      NULL,
  Created    DATETIME      NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (FileKey),
  KEY ix_fk_file (Account, FileID)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- ------------------------------------------------------------------ photos
CREATE TABLE IF NOT EXISTS photo_categories (
  ID           INT            NOT NULL AUTO_INCREMENT,
  Account      VARCHAR(50)    NOT NULL,
  Name         VARCHAR(255)   NOT NULL,
  Password     VARCHAR(50)    NOT NULL DEFAULT '',
  Limits       VARCHAR(10)    NOT NULL DEFAULT '',
  Description  VARCHAR(1000)  NOT NULL DEFAULT '',
  MainPhotoID  INT            NOT NULL DEFAULT -1,
  NumPhotos    INT            NOT NULL DEFAULT 0,
  Created      DATETIME       NOT NULL DEFAULT CURRENT_TIMESTAMP,
  Updated      DATETIME       NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (ID),
  KEY ix_pc_account (Account)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS photo_data (
  PhotoID     INT           NOT NULL AUTO_INCREMENT,
  CategoryID  INT           NOT NULL,
  Image       VARCHAR(255)  NOT NULL,
  Title       VARCHAR(255)  NOT NULL DEFAULT '',
  SmallPic    VARCHAR(255)  NULL,
  PhotoSize   INT           NOT NULL DEFAULT 0,
  Width       INT           NOT NULL DEFAULT 0,
  Height      INT           NOT NULL DEFAULT 0,
  Detail      TEXT          NULL,
  IsCover     TINYINT(1)    NOT NULL DEFAULT 0,
  `Order`     INT           NOT NULL DEFAULT 0,
  Tags        VARCHAR(255)  NULL,
  Created     DATETIME      NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (PhotoID),
  KEY ix_pd_cat (CategoryID)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- ------------------------------------------------------------------ video
CREATE TABLE IF NOT EXISTS video_items (
  VideoID     INT           NOT NULL AUTO_INCREMENT,
  ServerID    INT           NOT NULL DEFAULT 0,
  Account     VARCHAR(50)   NOT NULL,
  Title       VARCHAR(255)  NOT NULL,
  Content     TEXT          NULL,
  FileName    VARCHAR(255)  NOT NULL,
  Extension   VARCHAR(20)   NULL,
  Image       VARCHAR(255)  NOT NULL DEFAULT '',
  Tags        VARCHAR(255)  NULL,
  Status      INT           NOT NULL DEFAULT 0,
  ReplyCount  INT           NOT NULL DEFAULT 0,
  Hits        INT           NOT NULL DEFAULT 0,
  SourceType  INT           NOT NULL DEFAULT 1,
  DateAdded   DATETIME      NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (VideoID),
  KEY ix_video_account (Account)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- ------------------------------------------------------------------ comments / social
CREATE TABLE IF NOT EXISTS tbl_comments (
  ID             INT           NOT NULL AUTO_INCREMENT,
  EntityID       INT           NOT NULL,
  IdentityType   INT           NOT NULL DEFAULT 2,
  CommentType    INT           NOT NULL,
  Owner          VARCHAR(50)   NOT NULL DEFAULT '',
  AuthorAccount  VARCHAR(50)   NULL,
  Title          VARCHAR(255)  NULL,
  Content        TEXT          NOT NULL,
  Author         VARCHAR(50)   NOT NULL DEFAULT '',
  AuthorLink     VARCHAR(255)  NULL,
  CommentStatus  INT           NOT NULL DEFAULT 1,
  IPAddress      VARCHAR(50)   NOT NULL DEFAULT '',
  DateAdded      DATETIME      NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (ID),
  KEY ix_cmt_entity (EntityID, CommentType)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS tbl_visitor (
  Account         VARCHAR(50)  NOT NULL,
  VisitorAccount  VARCHAR(50)  NOT NULL,
  IPAddress       VARCHAR(50)  NOT NULL DEFAULT '',
  VisitorDate     DATETIME     NOT NULL,
  PRIMARY KEY (Account, VisitorAccount)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS tbl_friends (
  ID          INT          NOT NULL AUTO_INCREMENT,
  Account     VARCHAR(50)  NOT NULL,
  FAccount    VARCHAR(50)  NOT NULL,
  FriendType  INT          NOT NULL DEFAULT 1,
  PRIMARY KEY (ID),
  KEY ix_friends (Account, FAccount)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS tbl_messages (
  ID            INT           NOT NULL AUTO_INCREMENT,
  Account       VARCHAR(50)   NOT NULL,
  FromAccount   VARCHAR(50)   NOT NULL DEFAULT '',
  Subject       VARCHAR(255)  NOT NULL DEFAULT '',
  Body          TEXT          NOT NULL,
  MessageType   INT           NOT NULL DEFAULT 2,
  GroupID       INT           NOT NULL DEFAULT 0,
  Readed        TINYINT(1)    NOT NULL DEFAULT 0,
  ReceiveDated  DATETIME      NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (ID),
  KEY ix_msg_account (Account, Readed)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS user_domain (
  Domain      VARCHAR(255)  NOT NULL,
  Account     VARCHAR(50)   NOT NULL,
  DomainFlag  INT           NOT NULL DEFAULT 1,
  Enable      TINYINT(1)    NOT NULL DEFAULT 1,
  PRIMARY KEY (Domain),
  KEY ix_domain_account (Account)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS fav_layout (
  ID        INT           NOT NULL AUTO_INCREMENT,
  Account   VARCHAR(50)   NOT NULL,
  Name      VARCHAR(255)  NOT NULL,
  Theme     VARCHAR(50)   NOT NULL DEFAULT '',
  Flag      INT           NOT NULL DEFAULT 1,
  Layout    MEDIUMBLOB    NOT NULL,
  FavDated  DATETIME      NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (ID),
  KEY ix_fav_account (Account)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS tbl_sitesettings (
  SettingsID      INT         NOT NULL,
  DisabledSpaces  TINYINT(1)  NOT NULL DEFAULT 0,
  Settings        LONGBLOB    NOT NULL,
  PRIMARY KEY (SettingsID)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- ------------------------------------------------------------------ roles / permissions
CREATE TABLE IF NOT EXISTS spaces_roles (
  RoleID       INT           NOT NULL AUTO_INCREMENT,
  RoleName     VARCHAR(255)  NOT NULL,
  Description  VARCHAR(255)  NULL,
  PRIMARY KEY (RoleID),
  UNIQUE KEY ux_roles_name (RoleName)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS spaces_userinrole (
  Account  VARCHAR(50)  NOT NULL,
  RoleID   INT          NOT NULL,
  PRIMARY KEY (Account, RoleID),
  KEY ix_uir_role (RoleID)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS spaces_permissions (
  RoleID           INT     NOT NULL,
  ApplicationType  INT     NOT NULL,
  AllowMask        BIGINT  NOT NULL DEFAULT 0,
  DenyMask         BIGINT  NOT NULL DEFAULT 0,
  PRIMARY KEY (RoleID, ApplicationType)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- ------------------------------------------------------------------ links, lists, words, forums
CREATE TABLE IF NOT EXISTS user_links (
  LinkID       INT           NOT NULL AUTO_INCREMENT,
  Account      VARCHAR(100)  NOT NULL,
  UrlAddress   VARCHAR(255)  NOT NULL,
  LinkName     VARCHAR(255)  NOT NULL,
  LinkType     INT           NOT NULL DEFAULT 1,
  NewWindow    TINYINT(1)    NOT NULL DEFAULT 0,
  Description  TEXT          NULL,
  PRIMARY KEY (LinkID),
  KEY ix_ul_account (Account)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS user_list (
  ID           INT            NOT NULL AUTO_INCREMENT,
  Account      VARCHAR(50)    NOT NULL,
  ListType     INT            NOT NULL,
  Title        VARCHAR(255)   NOT NULL DEFAULT '',
  Parameter    TEXT           NOT NULL,
  SourceUrl    VARCHAR(1000)  NOT NULL DEFAULT '',
  Description  TEXT           NULL,
  PRIMARY KEY (ID),
  KEY ix_ulist_account (Account)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS spaces_disallowedwords (
  ID              INT           NOT NULL AUTO_INCREMENT,
  Type            INT           NOT NULL,
  DisallowedWord  VARCHAR(255)  NOT NULL,
  PRIMARY KEY (ID),
  KEY ix_dw_type (Type)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS bbs_forums (
  ID            INT           NOT NULL AUTO_INCREMENT,
  ParentID      INT           NOT NULL DEFAULT 0,
  Name          VARCHAR(255)  NOT NULL,
  Description   TEXT          NULL,
  Hidden        TINYINT(1)    NOT NULL DEFAULT 0,
  IsPublic      TINYINT(1)    NOT NULL DEFAULT 1,
  Locked        TINYINT(1)    NOT NULL DEFAULT 0,
  LastAccount   VARCHAR(50)   NULL,
  LastNickName  VARCHAR(50)   NULL,
  LastPosted    DATETIME      NULL,
  LastTopicID   INT           NOT NULL DEFAULT 0,
  NumPosts      INT           NOT NULL DEFAULT 0,
  NumTopics     INT           NOT NULL DEFAULT 0,
  SortOrder     INT           NOT NULL DEFAULT 0,
  Theme         VARCHAR(50)   NOT NULL DEFAULT '',
  Manager       VARCHAR(255)  NULL,
  ForumType     INT           NOT NULL DEFAULT 1,
  CreateDate    DATETIME      NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (ID),
  KEY ix_forum_parent (ParentID)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- ------------------------------------------------------------------ ratings, visit log, bound accounts
CREATE TABLE IF NOT EXISTS tbl_rank (
  EntityID     INT          NOT NULL,
  `Type`       INT          NOT NULL,
  Account      VARCHAR(50)  NOT NULL,
  `Rank`       INT          NOT NULL,
  DateAdded    DATETIME     NOT NULL DEFAULT CURRENT_TIMESTAMP,
  DateUpdated  DATETIME     NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (EntityID, `Type`, Account)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS tbl_sitelog (
  ID           INT           NOT NULL AUTO_INCREMENT,
  Account      VARCHAR(50)   NOT NULL DEFAULT '',
  `Language`   VARCHAR(255)  NULL,
  Page         VARCHAR(255)  NULL,
  Referrer     VARCHAR(1000) NOT NULL DEFAULT '',
  IPAddress    VARCHAR(50)   NOT NULL DEFAULT '',
  DateVisited  VARCHAR(20)   NOT NULL DEFAULT '',
  PageViews    INT           NOT NULL DEFAULT 1,
  Created      DATETIME      NOT NULL DEFAULT CURRENT_TIMESTAMP,
  LastVisited  DATETIME      NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (ID),
  KEY ix_sitelog_account (Account, Created)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS tbl_accountext (
  Ext      VARCHAR(255)  NOT NULL,
  `Type`   INT           NOT NULL,
  Account  VARCHAR(50)   NOT NULL,
  PRIMARY KEY (Ext, `Type`),
  KEY ix_ext_account (Account)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- ------------------------------------------------------------------ payments, in-site bank
CREATE TABLE IF NOT EXISTS pay_order (
  OrderID      CHAR(36)     NOT NULL,
  Account      VARCHAR(50)  NULL,
  IP           VARCHAR(50)  NULL,
  IFOrderID    VARCHAR(50)  NULL,
  `Status`     INT          NOT NULL DEFAULT 1,
  Price        FLOAT        NOT NULL DEFAULT 0,
  PaymentType  INT          NOT NULL DEFAULT 0,
  Service      INT          NOT NULL DEFAULT 0,
  OrderDated   DATETIME     NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PayDated     DATETIME     NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (OrderID)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS pay_domainorder (
  ID        INT           NOT NULL AUTO_INCREMENT,
  OrderID   CHAR(36)      NOT NULL,
  Account   VARCHAR(50)   NOT NULL,
  Domain    VARCHAR(255)  NOT NULL,
  BindType  INT           NOT NULL DEFAULT 0,
  Active    TINYINT(1)    NOT NULL DEFAULT 0,
  PRIMARY KEY (ID),
  KEY ix_domainorder_order (OrderID)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS bank_account (
  Account              VARCHAR(50)  NOT NULL,
  PieMoney             INT          NOT NULL DEFAULT 0,
  Balance              INT          NOT NULL DEFAULT 0,
  ConsumptionPassword  VARCHAR(50)  NOT NULL DEFAULT '',
  Freeze               TINYINT(1)   NOT NULL DEFAULT 0,
  LastConsumeTime      DATETIME     NOT NULL DEFAULT CURRENT_TIMESTAMP,
  DateCreated          DATETIME     NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (Account)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS bank_record (
  ID           INT           NOT NULL AUTO_INCREMENT,
  Account      VARCHAR(50)   NOT NULL,
  Amount       INT           NOT NULL DEFAULT 0,
  MoneyType    INT           NOT NULL DEFAULT 0,
  `Action`     INT           NOT NULL DEFAULT 0,
  Description  VARCHAR(255)  NOT NULL DEFAULT '',
  IPAddress    VARCHAR(50)   NOT NULL DEFAULT '',
  DateAdded    DATETIME      NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (ID),
  KEY ix_bankrecord_account (Account)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- ------------------------------------------------------------------ BBS and clubs
CREATE TABLE IF NOT EXISTS bbs_topics (
  ID                INT           NOT NULL AUTO_INCREMENT,
  ForumID           INT           NOT NULL,
  Account           VARCHAR(50)   NOT NULL,
  Subject           VARCHAR(255)  NOT NULL DEFAULT '',
  Content           MEDIUMTEXT    NOT NULL,
  Summary           VARCHAR(1000) NULL,
  Tags              VARCHAR(255)  NULL,
  `Type`            INT           NOT NULL DEFAULT 0,
  `Status`          INT           NOT NULL DEFAULT 0,
  PersonalForumID   INT           NOT NULL DEFAULT 0,
  ReadCount         INT           NOT NULL DEFAULT 0,
  ReplyCount        INT           NOT NULL DEFAULT 0,
  LastReplyAccount  VARCHAR(50)   NOT NULL DEFAULT '',
  LastReplyDate     DATETIME      NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PublishDate       DATETIME      NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (ID),
  KEY ix_topics_forum (ForumID, LastReplyDate)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS bbs_replies (
  ID         INT           NOT NULL AUTO_INCREMENT,
  TopicID    INT           NOT NULL,
  Account    VARCHAR(50)   NOT NULL,
  Subject    VARCHAR(255)  NOT NULL DEFAULT '',
  Content    MEDIUMTEXT    NOT NULL,
  ReplyDate  DATETIME      NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (ID),
  KEY ix_replies_topic (TopicID)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS bbs_userconfig (
  Account    VARCHAR(50)    NOT NULL,
  RankID     INT            NOT NULL DEFAULT 0,
  Signature  VARCHAR(1000)  NOT NULL DEFAULT '',
  Theme      VARCHAR(50)    NOT NULL DEFAULT '',
  NumTopics  INT            NOT NULL DEFAULT 0,
  NumReply   INT            NOT NULL DEFAULT 0,
  Approved   TINYINT(1)     NOT NULL DEFAULT 1,
  PRIMARY KEY (Account)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS clubs (
  ClubID       INT            NOT NULL AUTO_INCREMENT,
  `Type`       INT            NOT NULL DEFAULT 0,
  Name         VARCHAR(255)   NOT NULL,
  Catchword    VARCHAR(255)   NULL,
  Tags         VARCHAR(255)   NULL,
  Description  VARCHAR(1000)  NULL,
  Theme        VARCHAR(50)    NULL,
  Memo         TEXT           NULL,
  Locked       TINYINT(1)     NOT NULL DEFAULT 0,
  IsOpen       TINYINT(1)     NOT NULL DEFAULT 1,
  VerifyType   INT            NOT NULL DEFAULT 0,
  JoinCost     DOUBLE         NOT NULL DEFAULT 0,
  IsVip        TINYINT(1)     NOT NULL DEFAULT 0,
  LogoUrl      VARCHAR(255)   NULL,
  BannerUrl    VARCHAR(255)   NULL,
  Creator      VARCHAR(50)    NOT NULL DEFAULT '',
  Owner        VARCHAR(50)    NULL,
  Layout       MEDIUMBLOB     NULL,
  `Language`   VARCHAR(50)    NULL,
  City         VARCHAR(50)    NULL,
  MemberCount  INT            NOT NULL DEFAULT 0,
  Created      DATETIME       NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (ClubID)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- a club's forum root(s); their sub-forums are bbs_forums rows under them
CREATE TABLE IF NOT EXISTS club_forums (
  ClubID   INT  NOT NULL,
  ForumID  INT  NOT NULL,
  PRIMARY KEY (ClubID, ForumID),
  KEY ix_clubforums_forum (ForumID)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS club_members (
  ClubID      INT          NOT NULL,
  Account     VARCHAR(50)  NOT NULL,
  MemberType  INT          NOT NULL DEFAULT 2,
  `Status`    INT          NOT NULL DEFAULT 0,
  Limits      VARCHAR(20)  NULL,
  Active      INT          NOT NULL DEFAULT 1,
  AddDated    DATETIME     NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (ClubID, Account),
  KEY ix_clubmembers_account (Account)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS club_applys (
  ClubID       INT            NOT NULL,
  Account      VARCHAR(50)    NOT NULL,
  FromAccount  VARCHAR(50)    NULL,
  Description  VARCHAR(1000)  NOT NULL DEFAULT '',
  JoinMode     INT            NOT NULL DEFAULT 1,
  `Status`     INT            NOT NULL DEFAULT 1,
  ApplyDated   DATETIME       NOT NULL DEFAULT CURRENT_TIMESTAMP,
  JoinDated    DATETIME       NULL,
  PRIMARY KEY (ClubID, Account),
  KEY ix_clubapplys_account (Account)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS club_permissions (
  ClubID      INT     NOT NULL,
  MemberType  INT     NOT NULL,
  AllowMask   BIGINT  NOT NULL DEFAULT 0,
  PRIMARY KEY (ClubID, MemberType)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS club_activities (
  ID           INT            NOT NULL AUTO_INCREMENT,
  ClubID       INT            NOT NULL,
  Account      VARCHAR(50)    NOT NULL,
  Title        VARCHAR(255)   NOT NULL DEFAULT '',
  Place        VARCHAR(255)   NOT NULL DEFAULT '',
  Location     VARCHAR(255)   NOT NULL DEFAULT '',
  Contact      VARCHAR(255)   NOT NULL DEFAULT '',
  Charge       VARCHAR(255)   NOT NULL DEFAULT '',
  Content      TEXT           NOT NULL,
  Image        VARCHAR(255)   NOT NULL DEFAULT '',
  PlanAmount   INT            NOT NULL DEFAULT 0,
  `Status`     INT            NOT NULL DEFAULT 0,
  SortOrder    INT            NOT NULL DEFAULT 0,
  ActionTime   DATETIME       NOT NULL DEFAULT CURRENT_TIMESTAMP,
  ApplyTime    DATETIME       NOT NULL DEFAULT CURRENT_TIMESTAMP,
  DateCreated  DATETIME       NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (ID),
  KEY ix_activities_club (ClubID)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS club_activity_members (
  ID          INT           NOT NULL AUTO_INCREMENT,
  ActivityID  INT           NOT NULL,
  Account     VARCHAR(50)   NOT NULL,
  TrueName    VARCHAR(50)   NOT NULL DEFAULT '',
  IDNumber    VARCHAR(50)   NOT NULL DEFAULT '',
  Phone       VARCHAR(50)   NOT NULL DEFAULT '',
  `Status`    INT           NOT NULL DEFAULT 0,
  DateAdded   DATETIME      NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (ID),
  UNIQUE KEY ux_activitymember (ActivityID, Account)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS club_activity_comments (
  ID          INT           NOT NULL AUTO_INCREMENT,
  ActivityID  INT           NOT NULL,
  Account     VARCHAR(50)   NOT NULL,
  Title       VARCHAR(255)  NOT NULL DEFAULT '',
  Content     TEXT          NOT NULL,
  DateAdded   DATETIME      NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (ID),
  KEY ix_activitycomments (ActivityID)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

SET FOREIGN_KEY_CHECKS = 1;

-- ------------------------------------------------------------------ views
CREATE OR REPLACE VIEW view_tags AS
  SELECT t.TagID, t.TagName, et.TagType, et.EntityID, et.DateCreated
  FROM tbl_tags t INNER JOIN tbl_entitytotag et ON et.TagID = t.TagID;

CREATE OR REPLACE VIEW view_users AS
  SELECT u.Account, u.Username, u.NickName, u.Email, u.City, u.Created, u.DateLastLogin,
         u.RegIP, u.LastIP, u.Recommend, u.Active,
         c.GroupID, c.Title, c.AvatarImage, b.BlogID
  FROM users u
  INNER JOIN user_userconfig c ON c.Account = u.Account
  LEFT JOIN blog_config b ON b.Account = u.Account;

-- one row per post and category link; a post with no category comes once, with CategoryID NULL
CREATE OR REPLACE VIEW view_content AS
  SELECT c.*, bc.Account, l.CategoryID
  FROM blog_content c
  INNER JOIN blog_config bc ON bc.BlogID = c.BlogID
  LEFT JOIN blog_links l ON l.PostID = c.ID;

-- ------------------------------------------------------------------ function
DELIMITER $$

DROP FUNCTION IF EXISTS f_UserRoles $$
CREATE FUNCTION f_UserRoles(p_account VARCHAR(50)) RETURNS VARCHAR(2000)
  READS SQL DATA
BEGIN
  DECLARE v VARCHAR(2000);
  SELECT GROUP_CONCAT(r.RoleName ORDER BY r.RoleName SEPARATOR ',') INTO v
    FROM spaces_userinrole ur INNER JOIN spaces_roles r ON r.RoleID = ur.RoleID
   WHERE ur.Account = p_account;
  RETURN IFNULL(v, '');
END $$

-- =====================================================================================
-- Stored procedures
-- =====================================================================================

-- ---------- blog
DROP PROCEDURE IF EXISTS Blog_Insert_Content $$
CREATE PROCEDURE Blog_Insert_Content(OUT ID INT, IN BlogID INT, IN Title VARCHAR(255), IN TitleUrl VARCHAR(255),
  IN SourceName VARCHAR(255), IN `Text` LONGTEXT, IN PostType INT, IN EnableComment SMALLINT, IN Hidden SMALLINT,
  IN Price INT, IN Author VARCHAR(255), IN Tags VARCHAR(255), IN DateAdded DATETIME, IN ParentID INT)
BEGIN
  INSERT INTO blog_content (BlogID, ParentID, PostType, Title, TitleUrl, SourceName, `Text`, Author, Tags,
                            EnableComment, Hidden, Price, DateAdded, DateUpdated, WebLastUpdated)
  VALUES (BlogID, IFNULL(ParentID,0), PostType, IFNULL(Title,''), IFNULL(TitleUrl,''), SourceName, `Text`,
          IFNULL(Author,''), Tags, IFNULL(EnableComment,1), IFNULL(Hidden,0), IFNULL(Price,0),
          IFNULL(DateAdded,NOW()), IFNULL(DateAdded,NOW()), IFNULL(DateAdded,NOW()));
  SET ID = LAST_INSERT_ID();
  IF IFNULL(ParentID,0) <> 0 THEN
    UPDATE blog_content p SET p.FeedBackCount = p.FeedBackCount + 1 WHERE p.ID = ParentID;
  END IF;
  SELECT ID;
END $$

DROP PROCEDURE IF EXISTS Blog_UpdateContent $$
CREATE PROCEDURE Blog_UpdateContent(IN ID INT, IN BlogID INT, IN Title VARCHAR(255), IN TitleUrl VARCHAR(255),
  IN SourceName VARCHAR(255), IN `Text` LONGTEXT, IN PostType INT, IN EnableComment SMALLINT, IN Hidden SMALLINT,
  IN Price INT, IN Tags VARCHAR(255), IN Author VARCHAR(255), IN DateAdded DATETIME, IN ParentID INT,
  IN DateUpdated DATETIME)
BEGIN
  UPDATE blog_content c
     SET c.BlogID = BlogID, c.Title = IFNULL(Title,''), c.TitleUrl = IFNULL(TitleUrl,''), c.SourceName = SourceName,
         c.`Text` = `Text`, c.PostType = PostType, c.EnableComment = EnableComment, c.Hidden = Hidden,
         c.Price = Price, c.Tags = Tags, c.Author = IFNULL(Author,''), c.DateAdded = DateAdded,
         c.ParentID = IFNULL(ParentID,0), c.DateUpdated = IFNULL(DateUpdated,NOW())
   WHERE c.ID = ID;
END $$

DROP PROCEDURE IF EXISTS blog_DelContent $$
CREATE PROCEDURE blog_DelContent(IN ID INT)
BEGIN
  UPDATE blog_content p INNER JOIN blog_content c ON c.ParentID = p.ID
     SET p.FeedBackCount = GREATEST(p.FeedBackCount - 1, 0) WHERE c.ID = ID;
  DELETE et FROM tbl_entitytotag et WHERE et.EntityID = ID AND et.TagType = 1;
  DELETE l FROM blog_links l WHERE l.PostID = ID;
  DELETE c FROM blog_content c WHERE c.ParentID = ID AND c.ParentID <> 0;
  DELETE c FROM blog_content c WHERE c.ID = ID;
END $$

DROP PROCEDURE IF EXISTS blog_DelPostTag $$
CREATE PROCEDURE blog_DelPostTag(IN PostID INT)
BEGIN
  DELETE et FROM tbl_entitytotag et WHERE et.EntityID = PostID AND et.TagType = 1;
END $$

DROP PROCEDURE IF EXISTS blog_DelTopicLink $$
CREATE PROCEDURE blog_DelTopicLink(IN PostID INT)
BEGIN
  DELETE l FROM blog_links l WHERE l.PostID = PostID;
END $$

DROP PROCEDURE IF EXISTS Blog_TopicToPutCategory $$
CREATE PROCEDURE Blog_TopicToPutCategory(IN CategoryID INT, IN BlogID INT, IN PostID INT)
BEGIN
  INSERT INTO blog_links (BlogID, CategoryID, PostID, Updated) VALUES (IFNULL(BlogID,0), CategoryID, PostID, NOW());
END $$

DROP PROCEDURE IF EXISTS blog_GetPostByID $$
CREATE PROCEDURE blog_GetPostByID(IN PostID INT)
BEGIN
  SELECT c.*, b.Account FROM blog_content c INNER JOIN blog_config b ON b.BlogID = c.BlogID WHERE c.ID = PostID;
END $$

DROP PROCEDURE IF EXISTS blog_GetPagedFeedBack $$
CREATE PROCEDURE blog_GetPagedFeedBack(IN PageIndex INT, IN PageSize INT, IN ParentID INT, OUT `Count` INT)
BEGIN
  DECLARE v_offset INT DEFAULT 0;
  SET v_offset = GREATEST(IFNULL(PageIndex,1) - 1, 0) * PageSize;
  SELECT COUNT(*) INTO `Count` FROM blog_content c WHERE c.ParentID = ParentID;
  SELECT c.*, '' AS Account FROM blog_content c WHERE c.ParentID = ParentID ORDER BY c.ID DESC LIMIT v_offset, PageSize;
END $$

DROP PROCEDURE IF EXISTS blog_getTagTop $$
CREATE PROCEDURE blog_getTagTop(IN BlogID INT, IN `Count` INT)
BEGIN
  SELECT t.TagName, COUNT(*) AS RefCount
    FROM tbl_tags t
    INNER JOIN tbl_entitytotag et ON et.TagID = t.TagID AND et.TagType = 1
    INNER JOIN blog_content c ON c.ID = et.EntityID
   WHERE BlogID = 0 OR c.BlogID = BlogID
   GROUP BY t.TagName ORDER BY RefCount DESC LIMIT `Count`;
END $$

DROP PROCEDURE IF EXISTS blog_InsertCategory $$
CREATE PROCEDURE blog_InsertCategory(OUT CategoryID INT, IN BlogID INT, IN Title VARCHAR(255), IN Active SMALLINT,
  IN CategoryType SMALLINT, IN Description TEXT, IN ParentID INT)
BEGIN
  INSERT INTO blog_categories (BlogID, Title, Active, CategoryType, Description, ParentID)
  VALUES (BlogID, Title, IFNULL(Active,1), IFNULL(CategoryType,0), Description, ParentID);
  SET CategoryID = LAST_INSERT_ID();
  SELECT CategoryID;
END $$

DROP PROCEDURE IF EXISTS blog_UpdateCategory $$
CREATE PROCEDURE blog_UpdateCategory(IN CategoryID INT, IN BlogID INT, IN Title VARCHAR(255), IN Active TINYINT,
  IN CategoryType SMALLINT, IN Description TEXT, IN ParentID INT)
BEGIN
  UPDATE blog_categories c
     SET c.BlogID = BlogID, c.Title = Title, c.Active = IFNULL(Active,1), c.CategoryType = IFNULL(CategoryType,0),
         c.Description = Description, c.ParentID = ParentID
   WHERE c.CategoryID = CategoryID;
END $$

DROP PROCEDURE IF EXISTS blog_GetBlogCategory $$
CREATE PROCEDURE blog_GetBlogCategory(IN CategoryID INT)
BEGIN
  SELECT c.* FROM blog_categories c WHERE c.CategoryID = CategoryID;
END $$

DROP PROCEDURE IF EXISTS blog_DelCategory $$
CREATE PROCEDURE blog_DelCategory(IN CategoryID INT)
BEGIN
  DELETE l FROM blog_links l WHERE l.CategoryID = CategoryID;
  DELETE c FROM blog_categories c WHERE c.CategoryID = CategoryID;
END $$

DROP PROCEDURE IF EXISTS blog_GetBlogCategoryByAccout $$
CREATE PROCEDURE blog_GetBlogCategoryByAccout(IN Account VARCHAR(50))
BEGIN
  SELECT c.* FROM blog_categories c INNER JOIN blog_config b ON b.BlogID = c.BlogID
   WHERE b.Account = Account ORDER BY c.CategoryID;
END $$

DROP PROCEDURE IF EXISTS blog_GetBlogCategoryByBlogID $$
CREATE PROCEDURE blog_GetBlogCategoryByBlogID(IN BlogID INT)
BEGIN
  SELECT c.* FROM blog_categories c WHERE c.BlogID = BlogID ORDER BY c.CategoryID;
END $$

DROP PROCEDURE IF EXISTS blog_GetBlogCategoryByPostID $$
CREATE PROCEDURE blog_GetBlogCategoryByPostID(IN PostID INT)
BEGIN
  SELECT c.* FROM blog_categories c INNER JOIN blog_links l ON l.CategoryID = c.CategoryID WHERE l.PostID = PostID;
END $$

-- ---------- tags
DROP PROCEDURE IF EXISTS Spaces_CreateTag $$
CREATE PROCEDURE Spaces_CreateTag(IN Tag VARCHAR(100), IN EntityID INT, IN TagType INT)
BEGIN
  DECLARE v_tag INT;
  IF Tag IS NOT NULL AND Tag <> '' THEN
    INSERT IGNORE INTO tbl_tags (TagName, DateCreated) VALUES (Tag, NOW());
    SELECT t.TagID INTO v_tag FROM tbl_tags t WHERE t.TagName = Tag LIMIT 1;
    INSERT IGNORE INTO tbl_entitytotag (TagID, EntityID, TagType, DateCreated) VALUES (v_tag, EntityID, TagType, NOW());
  END IF;
END $$

DROP PROCEDURE IF EXISTS spaces_DelEntityTag $$
CREATE PROCEDURE spaces_DelEntityTag(IN EntityID INT, IN TagType INT)
BEGIN
  DELETE et FROM tbl_entitytotag et WHERE et.EntityID = EntityID AND et.TagType = TagType;
END $$

-- ---------- users
DROP PROCEDURE IF EXISTS User_Create $$
CREATE PROCEDURE User_Create(IN Username VARCHAR(50), IN Account VARCHAR(50), IN Email VARCHAR(100),
  IN `Password` VARCHAR(100), IN NickName VARCHAR(50), IN Gender INT, IN Country VARCHAR(100), IN State VARCHAR(255),
  IN City VARCHAR(50), IN Address VARCHAR(255), IN IDNumber VARCHAR(20), IN Birthday DATE, IN Question VARCHAR(255),
  IN Answer VARCHAR(255), IN RegIP VARCHAR(50), IN GroupID INT, IN SpaceTitle VARCHAR(255), IN `Language` VARCHAR(50),
  IN Timezone INT, IN DateFormat VARCHAR(50), IN TimeFormat VARCHAR(255), IN Theme VARCHAR(50), IN Layout MEDIUMBLOB,
  IN recommend VARCHAR(50), IN Description VARCHAR(4000))
BEGIN
  INSERT INTO users (Account, Username, `Password`, Email, NickName, Gender, Country, State, City, Address, IDNumber,
                     Birthday, Question, Answer, RegIP, LastIP, Created, DateLastLogin, Recommend, Active)
  VALUES (Account, Username, `Password`, IFNULL(Email,''), IFNULL(NickName,''), IFNULL(Gender,0), Country, State, City,
          Address, IDNumber, Birthday, Question, Answer, RegIP, RegIP, NOW(), NOW(), recommend, 1);
  INSERT INTO user_userconfig (Account, GroupID, Title, Description, Theme, `Language`, Layout, Timezone,
                               DateFormat, TimeFormat, Created)
  VALUES (Account, IFNULL(NULLIF(GroupID,0), (SELECT g.GroupID FROM user_group g WHERE g.DefaultGroup = 1 LIMIT 1)),
          SpaceTitle, Description, Theme, `Language`, Layout, IFNULL(Timezone,0),
          IFNULL(DateFormat,''), IFNULL(TimeFormat,''), NOW());
  INSERT INTO blog_config (Account) VALUES (Account);
  -- the first account of a new site runs it: it joins the Administrator role
  IF (SELECT COUNT(*) FROM users) = 1 THEN
    INSERT IGNORE INTO spaces_userinrole (Account, RoleID)
    SELECT Account, r.RoleID FROM spaces_roles r WHERE r.RoleName = 'Administrator';
  END IF;
END $$

DROP PROCEDURE IF EXISTS User_Update $$
CREATE PROCEDURE User_Update(IN Username VARCHAR(50), IN Account VARCHAR(50), IN Email VARCHAR(100),
  IN `Password` VARCHAR(100), IN Gender INT, IN NickName VARCHAR(50), IN Country VARCHAR(100), IN State VARCHAR(255),
  IN City VARCHAR(50), IN Phone VARCHAR(50), IN Address VARCHAR(255), IN IDNumber VARCHAR(20), IN Birthday DATETIME,
  IN Question VARCHAR(255), IN Answer VARCHAR(255), IN LastIP VARCHAR(50), IN DateLastLogin DATETIME)
BEGIN
  UPDATE users u
     SET u.Username = Username, u.Email = IFNULL(Email,''), u.`Password` = `Password`, u.Gender = IFNULL(Gender,0),
         u.NickName = IFNULL(NickName,''), u.Country = Country, u.State = State, u.City = City, u.Phone = Phone,
         u.Address = Address, u.IDNumber = IDNumber, u.Birthday = Birthday, u.Question = Question,
         u.Answer = Answer, u.LastIP = LastIP, u.DateLastLogin = IFNULL(DateLastLogin, u.DateLastLogin)
   WHERE u.Account = Account;
END $$

DROP PROCEDURE IF EXISTS User_UpdateUserConfig $$
CREATE PROCEDURE User_UpdateUserConfig(IN Account VARCHAR(50), IN GroupID INT, IN GuestLimits VARCHAR(20),
  IN Encoding INT, IN `Server` VARCHAR(1000), IN Description TEXT, IN Title VARCHAR(255), IN AvatarImage VARCHAR(255),
  IN Theme VARCHAR(50), IN `Language` VARCHAR(50), IN Layout MEDIUMBLOB, IN FriendSet INT, IN Permission INT,
  IN Timezone INT, IN DateFormat VARCHAR(50), IN TimeFormat VARCHAR(255))
BEGIN
  UPDATE user_userconfig c
     SET c.GroupID = GroupID, c.GuestLimits = IFNULL(GuestLimits,''), c.Encoding = IFNULL(Encoding,0),
         c.`Server` = `Server`, c.Description = Description, c.Title = Title, c.AvatarImage = AvatarImage,
         c.Theme = Theme, c.`Language` = `Language`, c.Layout = Layout, c.FriendSet = IFNULL(FriendSet,1),
         c.Permission = IFNULL(Permission,0), c.Timezone = IFNULL(Timezone,0), c.DateFormat = IFNULL(DateFormat,''),
         c.TimeFormat = IFNULL(TimeFormat,'')
   WHERE c.Account = Account;
END $$

-- GetUser(username) and AccountExists(account) both call this, so match either column.
DROP PROCEDURE IF EXISTS User_Get $$
CREATE PROCEDURE User_Get(IN Username VARCHAR(50))
BEGIN
  SELECT u.* FROM users u WHERE u.Username = Username OR u.Account = Username LIMIT 1;
END $$

-- RootDirID is the account's "/" folder; NULL (no folder yet) makes the site create the folders.
DROP PROCEDURE IF EXISTS User_GetConfig $$
CREATE PROCEDURE User_GetConfig(IN Account VARCHAR(50))
BEGIN
  SELECT c.*, NULLIF(u.NickName,'') AS NickName, IFNULL(g.GroupName,'') AS GroupName,
         IFNULL(g.TotalSize,0) AS TotalSize, b.BlogID,
         (SELECT d.DirectoryID FROM netdisk_directory d
           WHERE d.Account = c.Account AND d.ParentID = 0 AND d.Directory = '/' LIMIT 1) AS RootDirID
    FROM user_userconfig c
    INNER JOIN users u ON u.Account = c.Account
    LEFT JOIN user_group g ON g.GroupID = c.GroupID
    INNER JOIN blog_config b ON b.Account = c.Account
   WHERE c.Account = Account;
END $$

DROP PROCEDURE IF EXISTS user_delUser $$
CREATE PROCEDURE user_delUser(IN Account VARCHAR(50))
BEGIN
  DELETE f FROM netdisk_resource f INNER JOIN netdisk_directory d ON d.DirectoryID = f.DirectoryID WHERE d.Account = Account;
  DELETE d FROM netdisk_directory d WHERE d.Account = Account;
  DELETE k FROM netdisk_filekey k WHERE k.Account = Account;
  DELETE p FROM photo_data p INNER JOIN photo_categories c ON c.ID = p.CategoryID WHERE c.Account = Account;
  DELETE c FROM photo_categories c WHERE c.Account = Account;
  DELETE v FROM video_items v WHERE v.Account = Account;
  DELETE l FROM fav_layout l WHERE l.Account = Account;
  DELETE r FROM spaces_userinrole r WHERE r.Account = Account;
  DELETE f FROM tbl_friends f WHERE f.Account = Account OR f.FAccount = Account;
  DELETE m FROM tbl_messages m WHERE m.Account = Account;
  DELETE v FROM tbl_visitor v WHERE v.Account = Account OR v.VisitorAccount = Account;
  DELETE l FROM user_links l WHERE l.Account = Account;
  DELETE l FROM user_list l WHERE l.Account = Account;
  DELETE d FROM user_domain d WHERE d.Account = Account;
  DELETE c FROM blog_content c INNER JOIN blog_config b ON b.BlogID = c.BlogID WHERE b.Account = Account;
  DELETE c FROM blog_categories c INNER JOIN blog_config b ON b.BlogID = c.BlogID WHERE b.Account = Account;
  DELETE b FROM blog_config b WHERE b.Account = Account;
  DELETE c FROM user_userconfig c WHERE c.Account = Account;
  DELETE u FROM users u WHERE u.Account = Account;
END $$

DROP PROCEDURE IF EXISTS User_CreateLink $$
CREATE PROCEDURE User_CreateLink(IN Account VARCHAR(100), IN UrlAddress VARCHAR(255), IN NewWindow TINYINT,
  IN LinkType INT, IN LinkName VARCHAR(255), IN Description TEXT)
BEGIN
  INSERT INTO user_links (Account, UrlAddress, LinkName, LinkType, NewWindow, Description)
  VALUES (Account, UrlAddress, LinkName, IFNULL(LinkType,1), IFNULL(NewWindow,0), Description);
END $$

DROP PROCEDURE IF EXISTS User_UpdateLink $$
CREATE PROCEDURE User_UpdateLink(IN LinkID INT, IN Account VARCHAR(100), IN UrlAddress VARCHAR(255), IN NewWindow SMALLINT,
  IN LinkType INT, IN LinkName VARCHAR(255), IN Description TEXT)
BEGIN
  UPDATE user_links l
     SET l.Account = Account, l.UrlAddress = UrlAddress, l.NewWindow = IFNULL(NewWindow,0), l.LinkType = LinkType,
         l.LinkName = LinkName, l.Description = Description
   WHERE l.LinkID = LinkID;
END $$

DROP PROCEDURE IF EXISTS User_DelLink $$
CREATE PROCEDURE User_DelLink(IN LinkID INT)
BEGIN
  DELETE l FROM user_links l WHERE l.LinkID = LinkID;
END $$

DROP PROCEDURE IF EXISTS User_GetLink $$
CREATE PROCEDURE User_GetLink(IN Account VARCHAR(100))
BEGIN
  SELECT l.* FROM user_links l WHERE l.Account = Account ORDER BY l.LinkID;
END $$

DROP PROCEDURE IF EXISTS User_CreateList $$
CREATE PROCEDURE User_CreateList(OUT ID INT, IN Account VARCHAR(50), IN ListType INT, IN Title VARCHAR(255),
  IN Parameter TEXT, IN SourceUrl VARCHAR(1000), IN Description TEXT)
BEGIN
  INSERT INTO user_list (Account, ListType, Title, Parameter, SourceUrl, Description)
  VALUES (Account, ListType, IFNULL(Title,''), IFNULL(Parameter,''), IFNULL(SourceUrl,''), Description);
  SET ID = LAST_INSERT_ID();
  SELECT ID;
END $$

DROP PROCEDURE IF EXISTS User_UpdateList $$
CREATE PROCEDURE User_UpdateList(IN ID INT, IN Account VARCHAR(50), IN ListType INT, IN Title VARCHAR(255),
  IN Parameter TEXT, IN SourceUrl VARCHAR(1000), IN Description TEXT)
BEGIN
  UPDATE user_list l
     SET l.Account = Account, l.ListType = ListType, l.Title = IFNULL(Title,''), l.Parameter = IFNULL(Parameter,''),
         l.SourceUrl = IFNULL(SourceUrl,''), l.Description = Description
   WHERE l.ID = ID;
END $$

DROP PROCEDURE IF EXISTS User_delList $$
CREATE PROCEDURE User_delList(IN ID INT)
BEGIN
  DELETE l FROM user_list l WHERE l.ID = ID;
END $$

DROP PROCEDURE IF EXISTS User_GetListByAccount $$
CREATE PROCEDURE User_GetListByAccount(IN Account VARCHAR(50))
BEGIN
  SELECT l.* FROM user_list l WHERE l.Account = Account ORDER BY l.ID;
END $$

DROP PROCEDURE IF EXISTS Visitor_UpdateList $$
CREATE PROCEDURE Visitor_UpdateList(IN Account VARCHAR(50), IN VisitorAccount VARCHAR(50), IN IPAddress VARCHAR(50),
  IN VisitorDate DATETIME)
BEGIN
  INSERT INTO tbl_visitor (Account, VisitorAccount, IPAddress, VisitorDate)
  VALUES (Account, VisitorAccount, IFNULL(IPAddress,''), VisitorDate)
  ON DUPLICATE KEY UPDATE IPAddress = VALUES(IPAddress), VisitorDate = VALUES(VisitorDate);
END $$

DROP PROCEDURE IF EXISTS Msg_Create $$
CREATE PROCEDURE Msg_Create(IN Account VARCHAR(50), IN FromAccount VARCHAR(50), IN Body TEXT, IN Subject VARCHAR(255),
  IN MessageType INT, IN GroupID INT, IN ReceiveDated DATETIME)
BEGIN
  INSERT INTO tbl_messages (Account, FromAccount, Subject, Body, MessageType, GroupID, Readed, ReceiveDated)
  VALUES (Account, IFNULL(FromAccount,''), IFNULL(Subject,''), IFNULL(Body,''), MessageType, IFNULL(GroupID,0), 0,
          IFNULL(ReceiveDated,NOW()));
END $$

-- ---------- roles / permissions
DROP PROCEDURE IF EXISTS Roles_Create $$
CREATE PROCEDURE Roles_Create(IN RoleName VARCHAR(255), IN Description VARCHAR(255))
BEGIN
  INSERT INTO spaces_roles (RoleName, Description) VALUES (RoleName, Description);
  SELECT r.RoleID FROM spaces_roles r WHERE r.RoleID = LAST_INSERT_ID();   -- INT column -> Int32
END $$

DROP PROCEDURE IF EXISTS Roles_AddUserToRole $$
CREATE PROCEDURE Roles_AddUserToRole(IN Account VARCHAR(50), IN RoleName VARCHAR(255))
BEGIN
  INSERT IGNORE INTO spaces_userinrole (Account, RoleID)
  SELECT Account, r.RoleID FROM spaces_roles r WHERE r.RoleName = RoleName;
END $$

DROP PROCEDURE IF EXISTS Roles_AddUserToRole2 $$
CREATE PROCEDURE Roles_AddUserToRole2(IN Account VARCHAR(50), IN RoleID INT)
BEGIN
  INSERT IGNORE INTO spaces_userinrole (Account, RoleID) VALUES (Account, RoleID);
END $$

DROP PROCEDURE IF EXISTS Permission_AddOrUpdate $$
CREATE PROCEDURE Permission_AddOrUpdate(IN RoleID INT, IN ApplicationType BIGINT, IN AllowMask BIGINT, IN DenyMask BIGINT)
BEGIN
  INSERT INTO spaces_permissions (RoleID, ApplicationType, AllowMask, DenyMask)
  VALUES (RoleID, ApplicationType, IFNULL(AllowMask,0), IFNULL(DenyMask,0))
  ON DUPLICATE KEY UPDATE AllowMask = VALUES(AllowMask), DenyMask = VALUES(DenyMask);
END $$

-- ---------- disallowed words / site
DROP PROCEDURE IF EXISTS spaces_DelDisallowedWords $$
CREATE PROCEDURE spaces_DelDisallowedWords(IN `Type` INT)
BEGIN
  DELETE w FROM spaces_disallowedwords w WHERE w.`Type` = `Type`;
END $$

DROP PROCEDURE IF EXISTS spaces_CreateDisallowedWord $$
CREATE PROCEDURE spaces_CreateDisallowedWord(IN `Type` INT, IN DisallowedWord VARCHAR(255))
BEGIN
  INSERT INTO spaces_disallowedwords (`Type`, DisallowedWord) VALUES (`Type`, DisallowedWord);
END $$

DROP PROCEDURE IF EXISTS spaces_GetDisallowedWords $$
CREATE PROCEDURE spaces_GetDisallowedWords(IN `Type` INT)
BEGIN
  SELECT w.DisallowedWord FROM spaces_disallowedwords w WHERE w.`Type` = `Type`;
END $$

DROP PROCEDURE IF EXISTS spaces_SiteSettings_Save $$
CREATE PROCEDURE spaces_SiteSettings_Save(IN DisabledSpaces SMALLINT, IN Settings LONGBLOB)
BEGIN
  INSERT INTO tbl_sitesettings (SettingsID, DisabledSpaces, Settings) VALUES (1, IFNULL(DisabledSpaces,0), Settings)
  ON DUPLICATE KEY UPDATE DisabledSpaces = VALUES(DisabledSpaces), Settings = VALUES(Settings);
END $$

-- Column names are what DataHelp.LoadSiteStatus reads (counts go through Convert.*).
DROP PROCEDURE IF EXISTS spaces_getGetStatus $$
CREATE PROCEDURE spaces_getGetStatus()
BEGIN
  SELECT (SELECT COUNT(*) FROM blog_categories)                         AS BlogCategoryCount,
         (SELECT COUNT(*) FROM blog_content WHERE PostType = 8)         AS CommentCount,
         (SELECT COUNT(*) FROM netdisk_directory)                       AS DirectoryCount,
         (SELECT COUNT(*) FROM netdisk_resource)                        AS FileCount,
         (SELECT COUNT(*) FROM netdisk_filekey)                         AS FileKeyCount,
         (SELECT SUM(FileSize) FROM netdisk_resource)                   AS FileSize,
         (SELECT COUNT(*) FROM user_links)                              AS LinkCount,
         (SELECT COUNT(*) FROM user_list)                               AS ListCount,
         (SELECT COUNT(*) FROM blog_content WHERE ParentID < 1)         AS PostCount,
         (SELECT SUM(WebCount) FROM blog_content)                       AS PostHitCount,
         (SELECT COUNT(*) FROM tbl_tags)                                AS TagCount,
         (SELECT COUNT(*) FROM tbl_entitytotag)                         AS TagRefCount,
         (SELECT COUNT(*) FROM users)                                   AS UserCount;
END $$

-- ---------- net disk
DROP PROCEDURE IF EXISTS NetDisk_CreateDirectory $$
CREATE PROCEDURE NetDisk_CreateDirectory(IN Account VARCHAR(50), IN Directory VARCHAR(255), IN ParentID INT,
  IN Attribute INT, IN `Password` VARCHAR(255), IN Description VARCHAR(1000), IN limits VARCHAR(10))
BEGIN
  DECLARE v_parent INT DEFAULT IFNULL(ParentID,0);
  IF v_parent = 0 AND Directory <> '/' THEN
    SELECT IFNULL(MIN(d.DirectoryID),0) INTO v_parent FROM netdisk_directory d
     WHERE d.Account = Account AND d.ParentID = 0 AND d.Directory = '/';
  END IF;
  INSERT INTO netdisk_directory (Account, Directory, ParentID, Attribute, `Password`, Description, Limits, Created, Updated)
  VALUES (Account, Directory, v_parent, IFNULL(Attribute,1), IFNULL(`Password`,''), IFNULL(Description,''),
          IFNULL(limits,''), NOW(), NOW());
END $$

DROP PROCEDURE IF EXISTS NetDisk_UpdateDirectory $$
CREATE PROCEDURE NetDisk_UpdateDirectory(IN Account VARCHAR(50), IN Directory VARCHAR(255), IN DirectoryID INT,
  IN ParentID INT, IN Attribute INT, IN `Password` VARCHAR(255), IN Description VARCHAR(1000), IN limits VARCHAR(10))
BEGIN
  DECLARE v_old VARCHAR(255);
  SELECT d.Directory INTO v_old FROM netdisk_directory d WHERE d.DirectoryID = DirectoryID;
  -- the folders below move with it (files store no path, only their DirectoryID)
  UPDATE netdisk_directory d SET d.Directory = CONCAT(Directory, SUBSTRING(d.Directory, CHAR_LENGTH(v_old) + 1))
   WHERE d.Account = Account AND LEFT(d.Directory, CHAR_LENGTH(v_old) + 1) = CONCAT(v_old, '/');
  UPDATE netdisk_directory d
     SET d.Account = Account, d.Directory = Directory, d.ParentID = ParentID, d.Attribute = Attribute,
         d.`Password` = IFNULL(`Password`,''), d.Description = IFNULL(Description,''), d.Limits = IFNULL(limits,''),
         d.Updated = NOW()
   WHERE d.DirectoryID = DirectoryID;
END $$

DROP PROCEDURE IF EXISTS NetDisk_GetDirectory $$
-- DirectoryID 0 is the account's root folder (Directorys.GetUserRootDirectory); an empty Account
-- finds a folder by its ID alone (Directorys.GetDirectory)
CREATE PROCEDURE NetDisk_GetDirectory(IN DirectoryID INT, IN Account VARCHAR(50))
BEGIN
  SELECT d.* FROM netdisk_directory d
   WHERE (DirectoryID > 0 AND d.DirectoryID = DirectoryID AND (IFNULL(Account,'') = '' OR d.Account = Account))
      OR (DirectoryID = 0 AND d.Account = Account AND d.ParentID = 0 AND d.Directory = '/');
END $$

DROP PROCEDURE IF EXISTS NetDisk_DelDirectory $$
CREATE PROCEDURE NetDisk_DelDirectory(IN DirectoryID INT)
BEGIN
  DELETE et FROM tbl_entitytotag et INNER JOIN netdisk_resource f ON f.FileID = et.EntityID AND et.TagType = 2
   WHERE f.DirectoryID = DirectoryID;
  DELETE f FROM netdisk_resource f WHERE f.DirectoryID = DirectoryID;
  DELETE d FROM netdisk_directory d WHERE d.DirectoryID = DirectoryID;
END $$

-- Three result sets, in this order: the folder, its sub-folders, its files (files joined
-- with the folder so LoadUserFile finds FolderAttribute/Password/Limits/Directory/Account).
DROP PROCEDURE IF EXISTS NetDisk_GetUserDisk $$
CREATE PROCEDURE NetDisk_GetUserDisk(IN DirectoryID INT)
BEGIN
  SELECT d.* FROM netdisk_directory d WHERE d.DirectoryID = DirectoryID;
  SELECT d.* FROM netdisk_directory d WHERE d.ParentID = DirectoryID ORDER BY d.Directory;
  SELECT f.*, d.Directory, d.`Password`, d.Attribute AS FolderAttribute, d.Limits, d.Account
    FROM netdisk_resource f INNER JOIN netdisk_directory d ON d.DirectoryID = f.DirectoryID
   WHERE f.DirectoryID = DirectoryID ORDER BY f.Created DESC, f.FileID DESC;
END $$

DROP PROCEDURE IF EXISTS NetDisk_GetUserDiskByName $$
CREATE PROCEDURE NetDisk_GetUserDiskByName(IN ParentID INT, IN Directory VARCHAR(255))
BEGIN
  DECLARE v_id INT DEFAULT -1;
  SELECT d.DirectoryID INTO v_id FROM netdisk_directory d WHERE d.ParentID = ParentID AND d.Directory = Directory LIMIT 1;
  SELECT d.* FROM netdisk_directory d WHERE d.DirectoryID = v_id;
  SELECT d.* FROM netdisk_directory d WHERE d.ParentID = v_id ORDER BY d.Directory;
  SELECT f.*, d.Directory, d.`Password`, d.Attribute AS FolderAttribute, d.Limits, d.Account
    FROM netdisk_resource f INNER JOIN netdisk_directory d ON d.DirectoryID = f.DirectoryID
   WHERE f.DirectoryID = v_id ORDER BY f.Created DESC, f.FileID DESC;
END $$

DROP PROCEDURE IF EXISTS NetDisk_CreateFile $$
CREATE PROCEDURE NetDisk_CreateFile(OUT FileID INT, IN DirectoryID INT, IN Attribute INT, IN SourceName VARCHAR(255),
  IN Name VARCHAR(255), IN Description TEXT, IN FileSize INT, IN Hits INT, IN Price INT, IN Tags VARCHAR(255))
BEGIN
  INSERT INTO netdisk_resource (DirectoryID, Attribute, SourceName, Name, Description, FileSize, Hits, Price, Tags, Created, Updated)
  VALUES (DirectoryID, IFNULL(Attribute,1), SourceName, Name, Description, IFNULL(FileSize,0), IFNULL(Hits,0),
          IFNULL(Price,0), Tags, NOW(), NOW());
  SET FileID = LAST_INSERT_ID();
  SELECT FileID;
END $$

DROP PROCEDURE IF EXISTS NetDisk_UPDATEFile $$
CREATE PROCEDURE NetDisk_UPDATEFile(IN FileID INT, IN DirectoryID INT, IN Attribute INT, IN SourceName VARCHAR(255),
  IN Name VARCHAR(255), IN Description TEXT, IN FileSize INT, IN Hits INT, IN Price INT, IN Created DATETIME,
  IN Updated DATETIME, IN Tags VARCHAR(255))
BEGIN
  UPDATE netdisk_resource f
     SET f.DirectoryID = DirectoryID, f.Attribute = Attribute, f.SourceName = SourceName, f.Name = Name,
         f.Description = Description, f.FileSize = FileSize, f.Hits = Hits, f.Price = Price,
         f.Created = IFNULL(Created, f.Created), f.Updated = IFNULL(Updated, NOW()), f.Tags = Tags
   WHERE f.FileID = FileID;
END $$

DROP PROCEDURE IF EXISTS NetDisk_DelFile $$
CREATE PROCEDURE NetDisk_DelFile(IN FileID INT)
BEGIN
  DELETE et FROM tbl_entitytotag et WHERE et.EntityID = FileID AND et.TagType = 2;
  DELETE k FROM netdisk_filekey k WHERE k.FileID = FileID;
  DELETE f FROM netdisk_resource f WHERE f.FileID = FileID;
END $$

DROP PROCEDURE IF EXISTS NetDisk_GetFile $$
CREATE PROCEDURE NetDisk_GetFile(IN FileID INT)
BEGIN
  SELECT f.*, d.Directory, d.`Password`, d.Attribute AS FolderAttribute, d.Limits, d.Account
    FROM netdisk_resource f INNER JOIN netdisk_directory d ON d.DirectoryID = f.DirectoryID
   WHERE f.FileID = FileID;
END $$

DROP PROCEDURE IF EXISTS NetDisk_GetFiles $$
CREATE PROCEDURE NetDisk_GetFiles(IN DirectoryID INT)
BEGIN
  SELECT f.*, d.Directory, d.`Password`, d.Attribute AS FolderAttribute, d.Limits, d.Account
    FROM netdisk_resource f INNER JOIN netdisk_directory d ON d.DirectoryID = f.DirectoryID
   WHERE f.DirectoryID = DirectoryID ORDER BY f.Created DESC, f.FileID DESC;
END $$

DROP PROCEDURE IF EXISTS NetDisk_GetDefaultRes $$
CREATE PROCEDURE NetDisk_GetDefaultRes(IN ParentID INT, IN Directory VARCHAR(255), IN `Count` INT)
BEGIN
  SELECT f.*, d.Directory, d.`Password`, d.Attribute AS FolderAttribute, d.Limits, d.Account
    FROM netdisk_resource f INNER JOIN netdisk_directory d ON d.DirectoryID = f.DirectoryID
   WHERE d.ParentID = ParentID AND d.Directory = Directory
   ORDER BY f.Created DESC, f.FileID DESC LIMIT `Count`;
END $$

DROP PROCEDURE IF EXISTS NetDisk_AddFileKey $$
CREATE PROCEDURE NetDisk_AddFileKey(IN FileKey VARCHAR(50), IN Account VARCHAR(255), IN FileID INT, IN DownCount INT,
  IN EndTime DATETIME)
BEGIN
  INSERT INTO netdisk_filekey (FileKey, Account, FileID, DownCount, EndTime, Created)
  VALUES (FileKey, Account, FileID, IFNULL(DownCount,0), EndTime, NOW());
END $$

DROP PROCEDURE IF EXISTS netdisk_filekeyExists $$
CREATE PROCEDURE netdisk_filekeyExists(IN Account VARCHAR(255), IN FileID INT)
BEGIN
  SELECT k.FileKey FROM netdisk_filekey k
   WHERE k.Account = Account AND k.FileID = FileID AND k.DownCount > 0 AND (k.EndTime IS NULL OR k.EndTime > NOW())
   LIMIT 1;
END $$

DROP PROCEDURE IF EXISTS NetDisk_GetFilePath $$
CREATE PROCEDURE NetDisk_GetFilePath(IN FileKey VARCHAR(50))
BEGIN
  SELECT d.Account, d.Directory, f.SourceName, f.Name, f.FileID, k.FileKey, k.EndTime, k.DownCount
    FROM netdisk_filekey k
    INNER JOIN netdisk_resource f ON f.FileID = k.FileID
    INNER JOIN netdisk_directory d ON d.DirectoryID = f.DirectoryID
   WHERE k.FileKey = FileKey AND k.DownCount > 0 AND (k.EndTime IS NULL OR k.EndTime > NOW());
  UPDATE netdisk_filekey k SET k.DownCount = k.DownCount - 1
   WHERE k.FileKey = FileKey AND k.DownCount > 0 AND (k.EndTime IS NULL OR k.EndTime > NOW());
END $$

-- ---------- photos
DROP PROCEDURE IF EXISTS Photo_CreateCategory $$
CREATE PROCEDURE Photo_CreateCategory(OUT ID INT, IN Account VARCHAR(50), IN Name VARCHAR(255), IN `Password` VARCHAR(50),
  IN Limits VARCHAR(10), IN Description VARCHAR(1000))
BEGIN
  INSERT INTO photo_categories (Account, Name, `Password`, Limits, Description, Created, Updated)
  VALUES (Account, Name, IFNULL(`Password`,''), IFNULL(Limits,''), IFNULL(Description,''), NOW(), NOW());
  SET ID = LAST_INSERT_ID();
  SELECT ID;
END $$

DROP PROCEDURE IF EXISTS Photo_UpdateCategory $$
CREATE PROCEDURE Photo_UpdateCategory(IN ID INT, IN Account VARCHAR(50), IN Name VARCHAR(255), IN `Password` VARCHAR(50),
  IN Limits VARCHAR(10), IN MainPhotoID INT, IN Updated DATETIME, IN Description VARCHAR(1000))
BEGIN
  UPDATE photo_categories c
     SET c.Account = Account, c.Name = Name, c.`Password` = IFNULL(`Password`,''), c.Limits = IFNULL(Limits,''),
         c.MainPhotoID = IFNULL(MainPhotoID,0), c.Updated = IFNULL(Updated,NOW()), c.Description = IFNULL(Description,'')
   WHERE c.ID = ID;
END $$

DROP PROCEDURE IF EXISTS Photo_GetCategories $$
CREATE PROCEDURE Photo_GetCategories(IN Account VARCHAR(50))
BEGIN
  SELECT c.*, p.SmallPic, p.Image
    FROM photo_categories c LEFT JOIN photo_data p ON p.CategoryID = c.ID AND p.PhotoID = c.MainPhotoID
   WHERE c.Account = Account ORDER BY c.ID;
END $$

DROP PROCEDURE IF EXISTS Photo_CreatePhoto $$
CREATE PROCEDURE Photo_CreatePhoto(OUT ID INT, IN CategoryID INT, IN image VARCHAR(255), IN title VARCHAR(255),
  IN SmallPic VARCHAR(255), IN PhotoSize INT, IN Width INT, IN height INT, IN detail TEXT, IN IsCover INT,
  IN PhotoOrder INT, IN Tags VARCHAR(255))
BEGIN
  INSERT INTO photo_data (CategoryID, Image, Title, SmallPic, PhotoSize, Width, Height, Detail, IsCover, `Order`, Tags, Created)
  VALUES (CategoryID, image, IFNULL(title,''), SmallPic, IFNULL(PhotoSize,0), IFNULL(Width,0), IFNULL(height,0), detail,
          IFNULL(IsCover,0), IFNULL(PhotoOrder,0), Tags, NOW());
  SET ID = LAST_INSERT_ID();
  UPDATE photo_categories c SET c.NumPhotos = c.NumPhotos + 1, c.Updated = NOW() WHERE c.ID = CategoryID;
  SELECT ID;
END $$

DROP PROCEDURE IF EXISTS Photo_UpdatePhoto $$
CREATE PROCEDURE Photo_UpdatePhoto(IN PhotoID INT, IN CategoryID INT, IN image VARCHAR(255), IN title VARCHAR(255),
  IN SmallPic VARCHAR(255), IN PhotoSize INT, IN Width INT, IN height INT, IN detail TEXT, IN IsCover INT,
  IN PhotoOrder INT, IN Tags VARCHAR(255))
BEGIN
  UPDATE photo_data p
     SET p.CategoryID = CategoryID, p.Image = image, p.Title = IFNULL(title,''), p.SmallPic = SmallPic,
         p.PhotoSize = IFNULL(PhotoSize,0), p.Width = IFNULL(Width,0), p.Height = IFNULL(height,0), p.Detail = detail,
         p.IsCover = IFNULL(IsCover,0), p.`Order` = IFNULL(PhotoOrder,0), p.Tags = Tags
   WHERE p.PhotoID = PhotoID;
END $$

DROP PROCEDURE IF EXISTS Photo_DelPhoto $$
CREATE PROCEDURE Photo_DelPhoto(IN PhotoID INT)
BEGIN
  UPDATE photo_categories c INNER JOIN photo_data p ON p.CategoryID = c.ID
     SET c.NumPhotos = GREATEST(c.NumPhotos - 1, 0) WHERE p.PhotoID = PhotoID;
  DELETE p FROM photo_data p WHERE p.PhotoID = PhotoID;
END $$

-- ---------- comments / video / bbs
DROP PROCEDURE IF EXISTS Comment_Create $$
CREATE PROCEDURE Comment_Create(OUT ID INT, IN EntityID INT, IN IdentityType INT, IN CommentType INT,
  IN Owner VARCHAR(50), IN AuthorAccount VARCHAR(50), IN Title VARCHAR(255), IN Content TEXT, IN Author VARCHAR(50),
  IN AuthorLink VARCHAR(255), IN CommentStatus INT, IN IPAddress VARCHAR(50), IN DateAdded DATETIME)
BEGIN
  INSERT INTO tbl_comments (EntityID, IdentityType, CommentType, Owner, AuthorAccount, Title, Content, Author,
                            AuthorLink, CommentStatus, IPAddress, DateAdded)
  VALUES (EntityID, IdentityType, CommentType, IFNULL(Owner,''), AuthorAccount, Title, IFNULL(Content,''),
          IFNULL(Author,''), AuthorLink, IFNULL(CommentStatus,1), IFNULL(IPAddress,''), IFNULL(DateAdded,NOW()));
  SET ID = LAST_INSERT_ID();
  IF CommentType = 5 THEN
    UPDATE video_items v SET v.ReplyCount = v.ReplyCount + 1 WHERE v.VideoID = EntityID;
  END IF;
  SELECT c.ID FROM tbl_comments c WHERE c.ID = ID;   -- an INT column: the provider casts it with (int)
END $$

DROP PROCEDURE IF EXISTS Comment_Delete $$
CREATE PROCEDURE Comment_Delete(IN ID INT)
BEGIN
  UPDATE video_items v INNER JOIN tbl_comments c ON c.EntityID = v.VideoID AND c.CommentType = 5
     SET v.ReplyCount = GREATEST(v.ReplyCount - 1, 0) WHERE c.ID = ID;
  DELETE c FROM tbl_comments c WHERE c.ID = ID;
END $$

DROP PROCEDURE IF EXISTS Video_Create $$
CREATE PROCEDURE Video_Create(OUT VideoID INT, IN ServerID INT, IN Account VARCHAR(50), IN Title VARCHAR(255),
  IN Content TEXT, IN FileName VARCHAR(255), IN Extension VARCHAR(20), IN Image VARCHAR(255), IN Tags VARCHAR(255),
  IN `Status` INT, IN ReplyCount INT, IN Hits INT, IN SourceType INT, IN DateAdded DATETIME)
BEGIN
  INSERT INTO video_items (ServerID, Account, Title, Content, FileName, Extension, Image, Tags, `Status`, ReplyCount,
                           Hits, SourceType, DateAdded)
  VALUES (IFNULL(ServerID,0), Account, Title, Content, FileName, Extension, IFNULL(Image,''), Tags, IFNULL(`Status`,0),
          IFNULL(ReplyCount,0), IFNULL(Hits,0), IFNULL(SourceType,1), IFNULL(DateAdded,NOW()));
  SET VideoID = LAST_INSERT_ID();
  SELECT VideoID;
END $$

-- ID 0: every forum of the site BBS (groups and their forums, not the clubs' ones); else the forums under ID
DROP PROCEDURE IF EXISTS bbs_GetForums $$
CREATE PROCEDURE bbs_GetForums(IN ID INT)
BEGIN
  SELECT f.* FROM bbs_forums f
   WHERE (ID = 0 AND f.ForumType = 1) OR (ID <> 0 AND f.ParentID = ID)
   ORDER BY f.SortOrder, f.ID;
END $$

-- ---------- members the provider implements with these procedures (names as SqlDataProvider calls them)
DROP PROCEDURE IF EXISTS blog_GetFeedBack $$
CREATE PROCEDURE blog_GetFeedBack(IN ParentID INT)
BEGIN
  SELECT c.*, b.Account FROM blog_content c INNER JOIN blog_config b ON b.BlogID = c.BlogID
   WHERE c.ParentID = ParentID ORDER BY c.ID;
END $$

DROP PROCEDURE IF EXISTS Blog_CreateLink $$
CREATE PROCEDURE Blog_CreateLink(IN CategoryID INT, IN BlogID INT, IN PostID INT, IN NewWindow TINYINT, IN Active TINYINT)
BEGIN
  INSERT INTO blog_links (BlogID, CategoryID, PostID, NewWindow, Active, Updated)
  VALUES (IFNULL(BlogID,0), CategoryID, PostID, IFNULL(NewWindow,0), IFNULL(Active,1), NOW());
END $$

DROP PROCEDURE IF EXISTS blog_GetAllPostsByMonth $$
CREATE PROCEDURE blog_GetAllPostsByMonth(IN BlogID INT, IN `Month` INT, IN `Year` INT)
BEGIN
  SELECT c.*, b.Account FROM blog_content c INNER JOIN blog_config b ON b.BlogID = c.BlogID
   WHERE c.BlogID = BlogID AND c.PostType = 1 AND YEAR(c.DateAdded) = `Year` AND MONTH(c.DateAdded) = `Month`
   ORDER BY c.DateAdded;
END $$

-- the most used tags of one type; a blog above 0 limits them to that blog's owner
DROP PROCEDURE IF EXISTS spaces_getTagTop $$
CREATE PROCEDURE spaces_getTagTop(IN BlogID INT, IN TagType INT, IN `Count` INT)
BEGIN
  DECLARE v_account VARCHAR(50) DEFAULT NULL;
  IF BlogID > 0 THEN
    SELECT b.Account INTO v_account FROM blog_config b WHERE b.BlogID = BlogID;
  END IF;
  SELECT t.TagName, COUNT(*) AS RefCount
    FROM tbl_tags t INNER JOIN tbl_entitytotag et ON et.TagID = t.TagID AND et.TagType = TagType
   WHERE v_account IS NULL
      OR (TagType = 1 AND et.EntityID IN (SELECT c.ID FROM blog_content c WHERE c.BlogID = BlogID))
      OR (TagType = 2 AND et.EntityID IN (SELECT f.FileID FROM netdisk_resource f
                     INNER JOIN netdisk_directory d ON d.DirectoryID = f.DirectoryID WHERE d.Account = v_account))
      OR (TagType = 3 AND et.EntityID IN (SELECT p.PhotoID FROM photo_data p
                     INNER JOIN photo_categories pc ON pc.ID = p.CategoryID WHERE pc.Account = v_account))
      OR (TagType = 16 AND et.EntityID IN (SELECT v.VideoID FROM video_items v WHERE v.Account = v_account))
   GROUP BY t.TagName ORDER BY RefCount DESC LIMIT `Count`;
END $$

-- accounts registered today from one address
DROP PROCEDURE IF EXISTS User_GetDayRegIPCount $$
CREATE PROCEDURE User_GetDayRegIPCount(IN IPAddress VARCHAR(50))
BEGIN
  SELECT COUNT(*) FROM users u WHERE u.RegIP = IPAddress AND u.Created >= CURDATE();
END $$

DROP PROCEDURE IF EXISTS NetDisk_GetDirectorys $$
CREATE PROCEDURE NetDisk_GetDirectorys(IN Account VARCHAR(50), IN DirectoryID INT)
BEGIN
  SELECT d.* FROM netdisk_directory d WHERE d.Account = Account AND d.ParentID = DirectoryID ORDER BY d.Directory;
END $$

-- tagged photos / files, one page, with the number of all of them in Count
DROP PROCEDURE IF EXISTS Photo_GetPageByTag $$
CREATE PROCEDURE Photo_GetPageByTag(IN PageIndex INT, IN PageSize INT, IN Account VARCHAR(50), IN Tag VARCHAR(100),
  OUT `Count` INT)
BEGIN
  DECLARE v_offset INT DEFAULT GREATEST(IFNULL(PageIndex,1) - 1, 0) * PageSize;
  SELECT COUNT(*) INTO `Count`
    FROM photo_data d INNER JOIN photo_categories c ON c.ID = d.CategoryID
   WHERE (IFNULL(Account,'') IN ('', '*') OR c.Account = Account)
     AND d.PhotoID IN (SELECT v.EntityID FROM view_tags v WHERE v.TagType = 3 AND v.TagName = Tag);
  SELECT d.*, c.Account, c.Name, c.`Password`, c.Limits
    FROM photo_data d INNER JOIN photo_categories c ON c.ID = d.CategoryID
   WHERE (IFNULL(Account,'') IN ('', '*') OR c.Account = Account)
     AND d.PhotoID IN (SELECT v.EntityID FROM view_tags v WHERE v.TagType = 3 AND v.TagName = Tag)
   ORDER BY d.Created DESC, d.PhotoID DESC LIMIT v_offset, PageSize;
END $$

DROP PROCEDURE IF EXISTS NetDisk_GetPageByTag $$
CREATE PROCEDURE NetDisk_GetPageByTag(IN PageIndex INT, IN PageSize INT, IN Account VARCHAR(50), IN Tag VARCHAR(100),
  OUT `Count` INT)
BEGIN
  DECLARE v_offset INT DEFAULT GREATEST(IFNULL(PageIndex,1) - 1, 0) * PageSize;
  SELECT COUNT(*) INTO `Count`
    FROM netdisk_resource f INNER JOIN netdisk_directory d ON d.DirectoryID = f.DirectoryID
   WHERE (IFNULL(Account,'') IN ('', '*') OR d.Account = Account)
     AND f.FileID IN (SELECT v.EntityID FROM view_tags v WHERE v.TagType = 2 AND v.TagName = Tag);
  SELECT f.*, d.Directory, d.`Password`, d.Attribute AS FolderAttribute, d.Limits, d.Account
    FROM netdisk_resource f INNER JOIN netdisk_directory d ON d.DirectoryID = f.DirectoryID
   WHERE (IFNULL(Account,'') IN ('', '*') OR d.Account = Account)
     AND f.FileID IN (SELECT v.EntityID FROM view_tags v WHERE v.TagType = 2 AND v.TagName = Tag)
   ORDER BY f.Created DESC, f.FileID DESC LIMIT v_offset, PageSize;
END $$

DROP PROCEDURE IF EXISTS user_GetUserInAlphabetical $$
CREATE PROCEDURE user_GetUserInAlphabetical(IN PageIndex INT, IN PageSize INT, IN Letter VARCHAR(10), OUT `Count` INT)
BEGIN
  DECLARE v_offset INT DEFAULT GREATEST(IFNULL(PageIndex,1) - 1, 0) * PageSize;
  SELECT COUNT(*) INTO `Count` FROM users u WHERE u.Account LIKE CONCAT(IFNULL(Letter,''), '%');
  SELECT u.* FROM users u WHERE u.Account LIKE CONCAT(IFNULL(Letter,''), '%')
   ORDER BY u.Account LIMIT v_offset, PageSize;
END $$

DROP PROCEDURE IF EXISTS blog_GetUserPaged $$
CREATE PROCEDURE blog_GetUserPaged(IN PageIndex INT, IN PageSize INT, IN GroupID INT, OUT `Count` INT)
BEGIN
  DECLARE v_offset INT DEFAULT GREATEST(IFNULL(PageIndex,1) - 1, 0) * PageSize;
  SELECT COUNT(*) INTO `Count` FROM users u INNER JOIN user_userconfig c ON c.Account = u.Account
   WHERE IFNULL(GroupID,0) < 1 OR c.GroupID = GroupID;
  SELECT u.* FROM users u INNER JOIN user_userconfig c ON c.Account = u.Account
   WHERE IFNULL(GroupID,0) < 1 OR c.GroupID = GroupID
   ORDER BY u.Created DESC LIMIT v_offset, PageSize;
END $$

DROP PROCEDURE IF EXISTS User_CreateUserConfig $$
CREATE PROCEDURE User_CreateUserConfig(IN Account VARCHAR(50), IN GroupID INT, IN GuestLimits VARCHAR(20),
  IN Encoding INT, IN `Server` VARCHAR(1000), IN Description TEXT, IN Title VARCHAR(255), IN AvatarImage VARCHAR(255),
  IN Theme VARCHAR(50), IN `Language` VARCHAR(50), IN Layout MEDIUMBLOB, IN FriendSet INT, IN Permission INT,
  IN Timezone INT, IN DateFormat VARCHAR(50), IN TimeFormat VARCHAR(255))
BEGIN
  INSERT INTO user_userconfig (Account, GroupID, GuestLimits, Encoding, `Server`, Description, Title, AvatarImage,
                               Theme, `Language`, Layout, FriendSet, Permission, Timezone, DateFormat, TimeFormat, Created)
  VALUES (Account, IFNULL(NULLIF(GroupID,0), (SELECT g.GroupID FROM user_group g WHERE g.DefaultGroup = 1 LIMIT 1)),
          IFNULL(GuestLimits,''), IFNULL(Encoding,0), `Server`, Description, Title, AvatarImage, Theme, `Language`,
          Layout, IFNULL(FriendSet,1), IFNULL(Permission,0), IFNULL(Timezone,0), IFNULL(DateFormat,''),
          IFNULL(TimeFormat,''), NOW());
  INSERT IGNORE INTO blog_config (Account) VALUES (Account);
END $$

DROP PROCEDURE IF EXISTS NetDisk_GetUserConfigByBlogID $$
CREATE PROCEDURE NetDisk_GetUserConfigByBlogID(IN BlogID INT)
BEGIN
  SELECT c.*, NULLIF(u.NickName,'') AS NickName, IFNULL(g.GroupName,'') AS GroupName,
         IFNULL(g.TotalSize,0) AS TotalSize, b.BlogID,
         (SELECT d.DirectoryID FROM netdisk_directory d
           WHERE d.Account = c.Account AND d.ParentID = 0 AND d.Directory = '/' LIMIT 1) AS RootDirID
    FROM blog_config b
    INNER JOIN user_userconfig c ON c.Account = b.Account
    INNER JOIN users u ON u.Account = c.Account
    LEFT JOIN user_group g ON g.GroupID = c.GroupID
   WHERE b.BlogID = BlogID;
END $$

-- A rated post's MaxRankNum is the rank that most raters gave it (the lowest on a tie), as RankDetail.BestMaxOfRank
DROP PROCEDURE IF EXISTS blog_SetMaxRankNum $$
CREATE PROCEDURE blog_SetMaxRankNum(IN EntityID INT, IN EntityType INT)
  UPDATE blog_content c SET c.MaxRankNum = (SELECT r.`Rank` FROM tbl_rank r WHERE r.EntityID = EntityID AND r.`Type` = 1
    GROUP BY r.`Rank` ORDER BY COUNT(*) DESC, r.`Rank` LIMIT 1)
   WHERE c.ID = EntityID AND EntityType = 1 $$
DROP TRIGGER IF EXISTS tbl_rank_ai $$
CREATE TRIGGER tbl_rank_ai AFTER INSERT ON tbl_rank FOR EACH ROW CALL blog_SetMaxRankNum(NEW.EntityID, NEW.`Type`) $$
DROP TRIGGER IF EXISTS tbl_rank_au $$
CREATE TRIGGER tbl_rank_au AFTER UPDATE ON tbl_rank FOR EACH ROW CALL blog_SetMaxRankNum(NEW.EntityID, NEW.`Type`) $$

DELIMITER ;

-- ------------------------------------------------------------------ rows a new site needs
-- The default member group: registration takes it (Users.GetDefaultGroup), User_GetConfig reads
-- its name and disk size (MB).
INSERT IGNORE INTO user_group (GroupID, GroupName, TotalSize, MonthPrice, DomainBind, DefaultGroup, Active)
VALUES (1, '普通会员', 100, 0, 0, 1, 1);

-- "admin" is the control panel's folder (/admin/default.aspx), so it can't be a space's address (CheckType.Register)
INSERT INTO spaces_disallowedwords (`Type`, DisallowedWord)
  SELECT 3, '^admin$' FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM spaces_disallowedwords WHERE DisallowedWord = '^admin$');

-- The administrators' role with every right of the system management (ManagePage asks
-- ApplicationType.System for CanManageSpace; the SystemAdmin bit passes every check).
-- User_Create puts the first account of the site into it.
INSERT IGNORE INTO spaces_roles (RoleID, RoleName, Description) VALUES (1, 'Administrator', '系统管理员');
INSERT IGNORE INTO spaces_permissions (RoleID, ApplicationType, AllowMask, DenyMask)
VALUES (1, 9999, 4611686018427387904, 0);

-- Forum topics and replies take their IDs from one sequence: a post ID names one post, as the thread's
-- quote links (quote{id}, of the topic and of each reply) use it.
CREATE SEQUENCE IF NOT EXISTS bbs_post_seq;
