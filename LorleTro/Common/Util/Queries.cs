/*
 * SQL text handed to the SqliteExtensions helpers, whose dictionary keys must match the
 * :placeholders here without the colon; each select filters on one id and returns rows in a fixed
 * order.
 */
namespace LorleTro.Common.Util
{
    /// <summary>
    /// Schema and queries of the image upload queue database. Dates are stored as ticks and
    /// statuses by name.
    /// </summary>
    public static class Queries
    {
        /// <summary>
        /// MAX over an empty Versions table yields NULL, which ExecuteScalar turns into default(T).
        /// </summary>
        public const string ImageQueue_CurrentVersion = "SELECT MAX(Version) FROM Versions";
        public const string ImageQueue_VersionsTable = "CREATE TABLE Versions (Version INTEGER NOT NULL)";
        public const string ImageQueue_UploadedImagesTable = "CREATE TABLE UploadedImages (CorrelationId INTEGER NOT NULL, CompletedDate INTEGER NOT NULL, File TEXT NOT NULL)";
        public const string ImageQueue_JobsTable = "CREATE TABLE Jobs (Id TEXT PRIMARY KEY, Created INTEGER NOT NULL, CorrelationId INTEGER NOT NULL, VehicleTitle TEXT, Status TEXT NOT NULL, Sequence INTEGER NOT NULL)";
        public const string ImageQueue_ItemsTable = "CREATE TABLE Items (Id TEXT PRIMARY KEY, JobId TEXT NOT NULL, Status TEXT NOT NULL, File TEXT NOT NULL, FileSize INTEGER NOT NULL, Sequence INTEGER NOT NULL)";
        /// <summary>
        /// Rows come back ordered by Sequence, not by insertion or Created, and
        /// UploadedImagesByVehicle filters on the same CorrelationId.
        /// </summary>
        public const string ImageQueue_JobsByVehicle = "SELECT * FROM Jobs WHERE CorrelationId = :CorrelationId ORDER BY Sequence";
        public const string ImageQueue_ItemsByJob = "SELECT * FROM Items WHERE JobId = :JobId ORDER BY Sequence";
        public const string ImageQueue_UploadedImagesByVehicle = "SELECT * FROM UploadedImages WHERE CorrelationId = :CorrelationId ORDER BY CompletedDate";
    }
}
