-- Tables of the administration page (SQL Server, T-SQL).
-- Types follow how the code reads each column: GetInt32 and (int)ExecuteScalar need int, GetBoolean
-- bit, GetDateTime datetime, GetBytes varbinary. The three "active" columns default to 1 because rows
-- are inserted without them and every list filters on active = 1. Link tables have no key: the code
-- adds links without checking first.

CREATE TABLE dbo.svg_ta_globalsettings (
    settingname nvarchar(255) NOT NULL,
    settingvalue nvarchar(max) NULL,
    settingbinvalue varbinary(max) NULL
);

CREATE TABLE dbo.svg_ta_queuenames (
    queuenameid int IDENTITY(1,1) PRIMARY KEY,
    queuename nvarchar(255) NULL,
    swyxuserid int NULL,
    active bit NOT NULL DEFAULT 1,
    maxwaitingtime int NULL,
    maxwaitingtimenumber nvarchar(255) NULL,
    forward_nousernumber nvarchar(255) NULL,
    wrapuptime int NULL,
    [language] int NULL,
    ringtime int NULL,
    allowuserstochangepreferences bit NULL,
    holdmusic nvarchar(255) NULL,
    callstrategy int NULL,
    lastusermode int NULL,
    lastusercallwithinseconds int NULL,
    lastuserwaitforuserseconds int NULL,
    offercallback int NULL,
    callvalidminseconds int NULL,
    categorizemode int NULL,
    rangmodeannouncement int NULL,
    startcategorize datetime NULL
);

CREATE TABLE dbo.svg_ta_users (
    userid int IDENTITY(1,1) PRIMARY KEY,
    swyxuserid int NULL,
    [name] nvarchar(255) NULL,
    active bit NOT NULL DEFAULT 1,
    aftercalltimemode int NULL
);

CREATE TABLE dbo.svg_ta_swyxusers (
    swyxuserid int NOT NULL,
    swyxusername nvarchar(255) NULL
);

CREATE TABLE dbo.svg_ta_swyxgroups (
    swyxgroupid int NOT NULL,
    swyxgroupname nvarchar(255) NULL
);

CREATE TABLE dbo.svg_ta_swyxgroupmembers (
    swyxgroupid int NOT NULL,
    swyxuserid int NOT NULL
);

CREATE TABLE dbo.svg_ta_queuemembers (
    userid int NOT NULL,
    queuenameid int NOT NULL,
    mode int NULL,
    [priority] int NULL
);

CREATE TABLE dbo.svg_ta_callcategories (
    callcategoryid int IDENTITY(1,1) PRIMARY KEY,
    [name] nvarchar(255) NULL,
    active bit NOT NULL DEFAULT 1
);

CREATE TABLE dbo.svg_ta_queuecallcategories (
    queuenameid int NOT NULL,
    callcategoryid int NOT NULL,
    [sequence] int NULL
);

CREATE TABLE dbo.svg_ta_wallboardconfigurations (
    wallboardid int IDENTITY(1,1) PRIMARY KEY,
    wallboardname nvarchar(255) NULL,
    displayname nvarchar(255) NULL,
    design int NULL,
    [language] int NULL,
    refreshinseconds int NULL,
    waiting_parameter int NULL,
    agentsbusy_parameter int NULL,
    agentsavailable_parameter int NULL,
    avgwaitingtime_parameter int NULL,
    servicelevel_parameter int NULL,
    missed_parameter int NULL,
    wallboardtype int NULL,
    authorisation int NULL
);

CREATE TABLE dbo.svg_ta_wallboardqueues (
    wallboardid int NOT NULL,
    queuenameid int NOT NULL,
    [sequence] int NULL,
    waiting_parameter int NULL,
    agentsbusy_parameter int NULL,
    agentsavailable_parameter int NULL,
    avgwaitingtime_parameter int NULL,
    servicelevel_parameter int NULL,
    missed_parameter int NULL
);

CREATE TABLE dbo.svg_ta_wallboardusers (
    wallboardid int NOT NULL,
    userid int NOT NULL,
    [sequence] int NULL
);

CREATE TABLE dbo.svg_ta_smtpconfigurations (
    smtpconfigurationid int IDENTITY(1,1) PRIMARY KEY,
    [name] nvarchar(255) NULL,
    [server] nvarchar(255) NULL,
    [port] int NULL,
    authorisation int NULL,
    username nvarchar(255) NULL,
    [password] varbinary(max) NULL,
    [from] nvarchar(255) NULL
);

CREATE TABLE dbo.svg_ta_reportdefinitions (
    reportid int IDENTITY(1,1) PRIMARY KEY,
    [name] nvarchar(255) NULL,
    frequencytype int NULL,
    frequencydaysofweek int NULL,
    frequencyexecutiontime datetime NULL,
    torecipients nvarchar(max) NULL,
    ccrecipients nvarchar(max) NULL,
    bccrecipients nvarchar(max) NULL,
    smtpconfigurationid int NULL,
    [language] int NULL,
    starttime_officehours datetime NULL,
    endtime_officehours datetime NULL,
    interval_in_minutes int NULL,
    reportdatetype int NULL,
    userstatistics bit NULL
);

CREATE TABLE dbo.svg_ta_reportqueues (
    reportid int NOT NULL,
    queuenameid int NOT NULL
);

CREATE TABLE dbo.svg_ta_reportlogs (
    reportid int NULL,
    executiondatetime datetime NULL
);

CREATE TABLE dbo.svg_ta_reportrequests (
    reportid int NULL,
    request nvarchar(255) NULL
);

CREATE TABLE dbo.svg_ta_queue (
    queuenameid int NULL,
    starttime datetime NULL
);

CREATE TABLE dbo.svg_ta_queuewaitingusers (
    userid int NULL,
    [state] int NULL,
    waitingsince datetime NULL,
    heartbeat datetime NULL
);
