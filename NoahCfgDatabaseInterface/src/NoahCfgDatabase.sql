// NoahCfgDatabase.sql: the tables of a new configuration database (SQL Server Compact), one statement per GO.
// CfgValues holds the XML scopes, ConfigTable the data kept by data type and two keys.
// The Version table is written by the code, which then upgrades the file to the current version.
CREATE TABLE [CfgValues] ([ID] [int] IDENTITY (1,1) NOT NULL, [Scope] [nvarchar] (50) NOT NULL, [ScopeValues] [image], [LastModificationDate] [datetime])
GO
CREATE INDEX [idxScope] ON [CfgValues]([Scope])
GO
CREATE TABLE [ConfigTable] ([DataType] [nvarchar] (100) NOT NULL, [Key1] [int] NOT NULL, [Key2] [int] NOT NULL, [Data] [image], [LastModificationDate] [datetime])
GO
