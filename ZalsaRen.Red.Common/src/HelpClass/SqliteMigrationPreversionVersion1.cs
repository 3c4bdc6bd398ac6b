/*
 * Brings a SQLite schema to version 1 by running twelve DDL statements held as constants against a
 * connection supplied by the caller. ApplyChange creates the SearchTermDictionary, GroupCovers and
 * GroupMapping tables, adds one column to User and adds nine columns to DLBook, so User and DLBook
 * must already exist. The statements run one at a time in a fixed order, with no transaction
 * around them.
 */
namespace ZalsaRen.Red.Common.HelpClass
{
    /// <summary>
    /// Class that handles the schema migration to version 1.
    /// </summary>
    public class SqliteMigrationPreversionVersion1
    {
        /// <summary>
        /// The default fills existing User rows with an empty string, while the DLBook columns
        /// added below have no default, so rows that already exist read NULL in them.
        /// </summary>
        private const string addColumnTypedPassword = "ALTER TABLE User ADD COLUMN " +
                                                     " TypedPassword nvarchar(50) default ''";

        private const string addColumnImageString = "ALTER TABLE DLBook ADD COLUMN " +
                                                    "ImageBase64String TEXT";

        private const string addColumnImageSyncTime = "ALTER TABLE DLBook ADD COLUMN LastImageSyncTime DATETIME";
        
        private const string addColumnHVSummary = "ALTER TABLE DLBook ADD COLUMN " +
                                                  "HVSummary varchar(4000) ";

        /// <summary>
        /// RowId is AUTOINCREMENT, so SQLite keeps the ids increasing and never reuses the id of a
        /// deleted row.
        /// </summary>
        private const string addSearchTermDictionaryTable = "CREATE TABLE [SearchTermDictionary] (" +
                                                        "[RowId] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT, " +
                                                        "[Word] NVARCHAR, " +
                                                        "[User] NVARCHAR, " +
                                                        "[IsSyncToRemote] BOOL)";


        /// <summary>
        /// Each group column gets its own ALTER statement because SQLite's ADD COLUMN adds only one
        /// column per statement.
        /// </summary>
        private const string addColumnGroupID = "ALTER TABLE DLBook ADD COLUMN GroupID INT";
        private const string addColumnGroupName = "ALTER TABLE DLBook ADD COLUMN GroupName nvarchar(500)";
        private const string addColumnGroupType = "ALTER TABLE DLBook ADD COLUMN GroupType INT";
        private const string addColumnGroupInnerOrder = "ALTER TABLE DLBook ADD COLUMN GroupInnerOrder INT";
        private const string addColumnGroupOrder = "ALTER TABLE DLBook ADD COLUMN GroupOrder INT";


        private const string addGroupCoverTable = "CREATE TABLE [GroupCovers] (" +
                                                  "[RowId] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT, " +
                                                  "[ServiceCode] VARCHAR, " +
                                                  "[GroupId] INTEGER, " +
                                                  "[PrimaryColor] VARCHAR(200), " +
                                                  "[SecondaryColor] VARCHAR(200), " +
                                                  "[FontColor] VARCHAR(200), " +
                                                  "[ImageBase64String] VARCHAR(5000)," +
                                                  "[GroupName] VARCHAR(200)," +
                                                  "[SortOrder] INTEGER," +
                                                  "[LSST] NVARCHAR" +
                                                  ")";

        private const string addGroupMappingTable = "CREATE TABLE [GroupMapping] (" +
                                                    "[RowId] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT, " +
                                                    "[GroupID] INT, " +
                                                    "[BookID] INT, " +
                                                    "[Email] [NVARCHAR(50)], " +
                                                    "[ServiceCode] NVARCHAR, " +
                                                    "[SortOrder] INT, " +
                                                    "[GroupType] INTEGER);";

        /// <summary>
        /// The connection is only held here and is neither opened nor disposed, so the caller keeps
        /// ownership and must keep it open until ApplyChange returns.
        /// </summary>
        private SQLite.SQLiteConnection db;

        public SqliteMigrationPreversionVersion1(SQLite.SQLiteConnection db)
        {
            this.db = db;
        }

        /// <summary>
        /// If Execute throws, for example because a table or column already exists, the statements
        /// after it are skipped while those already run stay applied, so this expects a schema that
        /// has not yet been migrated.
        /// </summary>
        public void ApplyChange()
        {
            db.Execute(addSearchTermDictionaryTable);
            db.Execute(addColumnTypedPassword);
            db.Execute(addColumnImageString);
            db.Execute(addColumnImageSyncTime);
            db.Execute(addColumnHVSummary);
            db.Execute(addColumnGroupID);
            db.Execute(addColumnGroupName);
            db.Execute(addColumnGroupType);
            db.Execute(addColumnGroupInnerOrder);
            db.Execute(addColumnGroupOrder);
            db.Execute(addGroupCoverTable);
            db.Execute(addGroupMappingTable);
        }
    }
}
