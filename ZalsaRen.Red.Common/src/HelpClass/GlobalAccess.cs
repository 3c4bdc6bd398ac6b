using System;
using System.IO;
using System.Threading.Tasks;
using SQLite;
using ZalsaRen.Red.Common.Business;
using ZalsaRen.Red.Common.BusinessModel;

namespace ZalsaRen.Red.Common.HelpClass
{
    /// <summary>
    /// The app's shared state: the database connection and the signed-in user.
    /// </summary>
    public class GlobalAccess
    {
        /// <summary>The database file name under the app root.</summary>
        public const string DatabaseFileName = "ZalsaRenRed.db3";

        /// <summary>
        /// The tables before schema version 1. The migration adds columns to User and DLBook.
        /// ServiceCode is the country code of the account.
        /// </summary>
        private static readonly string[] preVersionTables =
        {
            "CREATE TABLE IF NOT EXISTS [User] (" +
            "[RowId] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT, [Email] NVARCHAR(50), [ServiceCode] NVARCHAR(10), " +
            "[FullName] NVARCHAR(200), [Token] NVARCHAR, [NeedChangePassword] BOOL, [IsLogin] BOOL, " +
            "[LastLoginTime] DATETIME)",
            "CREATE TABLE IF NOT EXISTS [DLBook] (" +
            "[RowId] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT, [BookId] INT, [Email] NVARCHAR(50), " +
            "[ServiceCode] NVARCHAR(10), [Name] NVARCHAR(500), [Author] NVARCHAR(200), [DpsiCode] NVARCHAR(50), " +
            "[CurrentVersion] INT, [LocalVersion] INT, [Status] INT, [IsLoan] BOOL, [DaysRemaining] INT, " +
            "[Size] BIGINT, [LocalSize] BIGINT, [LastUpdatedDate] DATETIME, [InstalledDate] DATETIME, " +
            "[CurrencyDate] DATETIME, [UpdateCount] INT, [PracticeArea] NVARCHAR(200), [SubCategory] NVARCHAR(200), " +
            "[Description] NVARCHAR, [ColorPrimary] VARCHAR(200), [ColorSecondary] VARCHAR(200), " +
            "[FontColor] VARCHAR(200), [IsFTC] BOOL, [IsCTTitle] BOOL, [CTSummary] NVARCHAR, " +
            "[HVDateIndicator] NVARCHAR(100), [IsAdditionalTitle] BOOL, [AddedGuideCard] NVARCHAR, " +
            "[DeletedGuideCard] NVARCHAR, [UpdatedGuideCard] NVARCHAR, [SortOrder] INT)",
            "CREATE TABLE IF NOT EXISTS [Settings] ([name] NVARCHAR(100) NOT NULL PRIMARY KEY, [value] NVARCHAR)"
        };

        /// <summary>
        /// The layer's other tables, created after the migration. Each helper adds its tables'
        /// CREATE TABLE IF NOT EXISTS statements here.
        /// </summary>
        private static readonly string[] layerTables =
        {
            "CREATE TABLE IF NOT EXISTS [AnnotationTag] ([TagId] VARCHAR(36) NOT NULL PRIMARY KEY, " +
            "[Email] NVARCHAR(50), [Title] NVARCHAR(200), [Color] VARCHAR(7), [SortOrder] INT)",
            "CREATE TABLE IF NOT EXISTS [Annotation] ([AnnotationCode] VARCHAR(36) NOT NULL PRIMARY KEY, " +
            "[Email] NVARCHAR(50), [BookId] INT, [TocId] INT, [Type] INT, [Status] INT, [HighlightText] NVARCHAR, " +
            "[NoteText] NVARCHAR, [CategoryTagIDs] NVARCHAR, [BookTitle] NVARCHAR(500), [GuideCardName] NVARCHAR(500), " +
            "[TOCTitle] NVARCHAR(500), [StartDocId] NVARCHAR(100), [StartXpath] NVARCHAR, [StartOffset] INT, " +
            "[EndDocId] NVARCHAR(100), [EndXpath] NVARCHAR, [EndOffset] INT, [UpdatedTime] BIGINT)",
            "CREATE TABLE IF NOT EXISTS [RecentHistory] ([RowId] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT, " +
            "[Email] NVARCHAR(50), [BookId] INT, [DocId] NVARCHAR(100), [BookTitle] NVARCHAR(500), " +
            "[TOCTitle] NVARCHAR(500), [VisitedTime] BIGINT)"
        };

        /// <summary>Taken by every transaction on <see cref="Connection"/>.</summary>
        private readonly object transactionLock = new object();

        /// <summary>The one instance.</summary>
        public static GlobalAccess Instance { get; } = new GlobalAccess();

        /// <summary>The storage folder registered in <see cref="IoCContainer"/>.</summary>
        public static IDirectory DirectoryService => IoCContainer.Instance.ResolveInterface<IDirectory>();

        /// <summary>The signed-in user; null when signed out.</summary>
        public LoginUserDetails CurrentUserInfo { get; set; }

        /// <summary>The open database, set by <see cref="Init"/>.</summary>
        public SQLiteConnection Connection { get; private set; }

        /// <summary>
        /// Runs the action in a transaction on <see cref="Connection"/>. The connection keeps one transaction depth, so
        /// transactions from several threads take turns; one started inside the action nests in it.
        /// </summary>
        public void RunInTransaction(Action action)
        {
            lock (transactionLock)
            {
                Connection.RunInTransaction(action);
            }
        }

        /// <summary>
        /// Opens the database under the app root, brings its schema up to date and restores a
        /// session left signed in. Runs on a pool thread, so waiting on it from the UI thread
        /// cannot deadlock. Calling it again closes the earlier connection first.
        /// </summary>
        public Task Init()
        {
            return Task.Run(() => InitDatabase());
        }

        private void InitDatabase()
        {
            Connection?.Close();
            CurrentUserInfo = null;
            Connection = new SQLiteConnection(Path.Combine(DirectoryService.GetAppRootPath(), DatabaseFileName));
            foreach (var sql in preVersionTables)
            {
                Connection.Execute(sql);
            }
            // The schema version is kept in PRAGMA user_version; the migration throws if run twice.
            if (Connection.ExecuteScalar<int>("PRAGMA user_version") < 1)
            {
                new SqliteMigrationPreversionVersion1(Connection).ApplyChange();
                Connection.Execute("PRAGMA user_version = 1");
            }
            foreach (var sql in layerTables)
            {
                Connection.Execute(sql);
            }

            // Restores the session of a user who signed in and did not sign out.
            CurrentUserInfo = LoginUtil.Instance.StoredSession();
        }
    }
}
