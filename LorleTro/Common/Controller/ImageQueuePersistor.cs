/*
 * Persists the photo upload queue and a log of uploaded images in a SQLite file, imagequeue.db,
 * under the user's documents folder. All instances share one static connection, opened on first
 * use and closed when the last user releases it. OpenConn and CloseConn keep a reference count, so
 * helpers called inside a public method reuse the caller's connection and join its transaction.
 * Each public method takes a static lock before touching the connection. The schema is created or
 * rebuilt the first time the connection opens. Jobs and their items are stored as rows keyed by
 * job id and read back into ImageQueueJob objects.
 */
namespace LorleTro.Common.Controller
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Linq;

    using Mono.Data.Sqlite;

    using LorleTro.Common.Util;
    using LorleTro.Models;

    public class ImageQueuePersistor
    {
        /// <summary>
        /// Schema version written when the tables are created; a stored version below this rebuilds
        /// every table.
        /// </summary>
        private const int CurrentVersion = 0;
        /// <summary>
        /// Number of OpenConn calls not yet released; each OpenConn must be matched by exactly one
        /// CloseConn, or the shared connection is left open or is closed while still in use.
        /// </summary>
        private static int _refCount = 0;
        private static SqliteConnection _conn = null;
        /// <summary>
        /// Guards _refCount and _conn, which are not synchronized themselves; the private Do
        /// helpers rely on their public caller already holding it.
        /// </summary>
        private static object _sync = new object();
        private SqliteConnection OpenConn()
        {
            // Only the first caller opens the file and runs schema setup; nested calls, such as
            // DoAddJob inside SaveImageQueue, get the same connection and so run inside the
            // caller's transaction.
            if (_refCount++ == 0)
            {
                string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "imagequeue.db");
                _conn = new SqliteConnection(string.Format("URI=file:{0}", path));
                _conn.Open();

                CreateOrUpdateDatabase(_conn);
            }
            return _conn;
        }

        private void CloseConn()
        {
            // Pre-decrement means the connection closes only when the outermost caller releases
            // it.
            if (--_refCount == 0)
            {
                _conn.Close();
                _conn = null;
            }
        }

        private static bool IsCreated(SqliteConnection conn)
        {
            // The presence of the Versions table is the marker that the schema already exists.
            string sql = "SELECT COUNT(*) FROM Sqlite_Master WHERE Type = 'table' AND Name = 'Versions'";
            int? count = conn.ExecuteScalar<int?>(sql);
            return (count ?? 0) > 0;
        }

        private static int GetDbVersion(SqliteConnection conn)
        {
            int? version = conn.ExecuteScalar<int?>(Queries.ImageQueue_CurrentVersion);
            // A missing version row counts as version 0.
            return version ?? 0;
        }

        private static void CreateOrUpdateDatabase(SqliteConnection conn)
        {
            // A new file gets all tables; an existing one is rebuilt only if it is older than
            // CurrentVersion, otherwise it is left as it is.
            if (!IsCreated(conn))
            {
                CreateDatabase(conn);
            }
            else if (GetDbVersion(conn) < CurrentVersion)
            {
                UpdateDatabase(conn);
            }
        }

        private static void CreateDatabase(SqliteConnection conn)
        {
            conn.ExecuteNonQuery(Queries.ImageQueue_VersionsTable);
            conn.ExecuteNonQuery(Queries.ImageQueue_UploadedImagesTable);
            conn.ExecuteNonQuery(Queries.ImageQueue_JobsTable);
            conn.ExecuteNonQuery(Queries.ImageQueue_ItemsTable);

            conn.Insert("Versions", new Dictionary<string, object>
            {
                { "Version",  CurrentVersion }
            });
        }

        private static void UpdateDatabase(SqliteConnection conn)
        {
            // Rebuilding drops every table, so queued jobs and the uploaded-image log are
            // discarded rather than migrated.
            conn.DropTable("Items");
            conn.DropTable("Jobs");
            conn.DropTable("UploadedImages");
            conn.DropTable("Versions");

            CreateDatabase(conn);
        }

        public void SaveImageQueue(IEnumerable<ImageQueueJob> queue)
        {
            lock (_sync)
            {
                SqliteConnection conn = OpenConn();
                IDbTransaction trans = conn.BeginTransaction();
                
                try
                {
                    // Only Jobs and Items are cleared; UploadedImages survives a queue save.
                    conn.ExecuteNonQuery("DELETE FROM Items");
                    conn.ExecuteNonQuery("DELETE FROM Jobs");

                    ImageQueueJob[] jobs = queue.ToArray();
                    // Each job's sequence is its position in the given queue, so three jobs are
                    // stored as 0, 1 and 2.
                    for (int i = 0; i < jobs.Length; ++i)
                    {
                        ImageQueueJob job = jobs[i];
                        DoAddJob(job, i);
                    }
                }
                catch
                {
                    trans.Rollback();
                    throw;
                }

                trans.Commit();
                CloseConn();
            }
        }

        public void SaveImageQueueJob(ImageQueueJob job)
        {
            lock (_sync)
            {

                SqliteConnection conn = OpenConn();
                IDbTransaction trans = conn.BeginTransaction();

                try
                {
                    // MAX is read before the old row is deleted, so a re-saved job always moves to
                    // the end. With sequences 0..4 stored, it gets 5 even if it held 4. An empty
                    // table gives null, treated as 0, so the first job gets 1.
                    int? maxSequence = conn.ExecuteScalar<int?>("SELECT MAX(Sequence) FROM Jobs");
                    int sequence = maxSequence ?? 0;

                    // Deleting first lets this method both add a new job and replace an existing
                    // one with the same id.
                    DoDeleteJob(job);
                    DoAddJob(job, sequence + 1);
                }
                catch
                {
                    trans.Rollback();
                    throw;
                }

                trans.Commit();
                CloseConn();
            }
        }

        private void DoAddJob(ImageQueueJob job, int sequence)
        {
            SqliteConnection conn = OpenConn();

            // Created is stored as DateTime ticks and Status as the enum's name; DoReadJob
            // converts both back.
            Dictionary<string, object> p = new Dictionary<string, object>
            {
                { "Id", job.Id },
                { "Created", job.Created.Ticks },
                { "CorrelationId", job.CorrelationId },
                { "VehicleTitle", job.VehicleTitle },
                { "Status", job.Status.ToString() },
                { "Sequence", sequence }
            };
            conn.Insert("Jobs", p);

            // Item sequence is the index within this job and restarts at 0 for each job.
            for (int i = 0; i < job.Items.Length; ++i)
            {
                ImageQueueItem item = job.Items[i];

                p = new Dictionary<string, object>
                {
                    { "Id", item.Id },
                    { "JobId", job.Id },
                    { "Status", item.Status.ToString() },
                    { "File", item.File },
                    { "FileSize", item.FileSize },
                    { "Sequence", i }
                };
                conn.Insert("Items", p);
            }

            CloseConn();
        }

        private void DoDeleteJob(ImageQueueJob job)
        {
            SqliteConnection conn = OpenConn();

            Dictionary<string, object> p = new Dictionary<string, object> { { "JobId", job.Id } };
            // Removes the job's items by JobId and then the job row by Id, using colon-prefixed
            // named parameters.
            conn.ExecuteNonQuery("DELETE FROM Items WHERE JobId = :JobId", p);

            p = new Dictionary<string, object> { { "Id", job.Id } };
            conn.ExecuteNonQuery("DELETE FROM Jobs WHERE Id = :Id", p);

            CloseConn();
        }

        public void AddUploadedImage(UploadedImage image)
        {
            lock (_sync)
            {
                SqliteConnection conn = OpenConn();

                // Runs without a transaction; CompletedDate is stored as ticks, the same way as
                // Jobs.Created.
                conn.Insert("UploadedImages", new Dictionary<string, object>
                {
                    { "CorrelationId", image.CorrelationId },
                    { "CompletedDate", image.CompletedDate.Ticks },
                    { "File", image.File }
                });

                CloseConn();
            }
        }

        public ImageQueueJob[] ListImageQueueJobsByVehicle(int correlationId)
        {
            lock (_sync)
            {
                SqliteConnection conn = OpenConn();
                ImageQueueJob[] jobs;

                Dictionary<string, object> p = new Dictionary<string, object>
                {
                    { "CorrelationId", correlationId }
                };

                using (IDataReader reader = conn.ExecuteQuery(Queries.ImageQueue_JobsByVehicle, p))
                {
                    // ToArray reads every row while the reader is still open; for each job row,
                    // DoReadJob opens a second reader for that job's items on the same connection.
                    jobs = reader.Deserialize(DoReadJob).ToArray();
                }

                CloseConn();

                return jobs;
            }
        }

        private ImageQueueJob DoReadJob(IDataReader reader)
        {
            SqliteConnection conn = OpenConn();

            ImageQueueJob job;

            // The items query runs while the outer reader sits on this job row; OpenConn here only
            // raises the reference count.
            using (IDataReader itemsReader = DoQueryItems(conn, reader.GetString("Id")))
            {
                // Status falls back to Pending when GetEnum yields null, for both jobs and items.
                job = new ImageQueueJob
                {
                    Id = reader.GetString("Id"),
                    Created = new DateTime(reader.GetInt64("Created")),
                    CorrelationId = reader.GetInt32("CorrelationId"),
                    VehicleTitle = reader.GetString("VehicleTitle"),
                    Status = reader.GetEnum<ImageQueueStatus>("Status") ?? ImageQueueStatus.Pending,
                    Items = itemsReader.Deserialize(row =>
                        new ImageQueueItem
                        {
                            Id = row.GetString("Id"),
                            Status = row.GetEnum<ImageQueueStatus>("Status") ?? ImageQueueStatus.Pending,
                            File = row.GetString("File"),
                            FileSize = row.GetInt64("FileSize")
                        }).ToArray()
                };
            }

            CloseConn();

            return job;
        }

        private IDataReader DoQueryItems(SqliteConnection conn, string jobId)
        {
            Dictionary<string, object> p = new Dictionary<string, object>
            {
                { "JobId", jobId }
            };

            return conn.ExecuteQuery(Queries.ImageQueue_ItemsByJob, p);
        }

        public ImageQueueJob[] ListImageQueueJobs()
        {
            lock (_sync)
            {
                SqliteConnection conn = OpenConn();

                ImageQueueJob[] jobs;

                // The query has no ORDER BY, so jobs come back in SQLite's row order, not by
                // Sequence.
                using (IDataReader reader = conn.ExecuteQuery("SELECT * FROM Jobs"))
                {
                    jobs = reader.Deserialize(DoReadJob).ToArray();
                }

                CloseConn();

                return jobs;
            }
        }

        public UploadedImage[] ListUploadedImages(int correlationId)
        {
            lock (_sync)
            {
                SqliteConnection conn = OpenConn();

                UploadedImage[] images;

                string sql = Queries.ImageQueue_UploadedImagesByVehicle;

                Dictionary<string, object> p = new Dictionary<string, object>
                {
                    { "CorrelationId", correlationId }
                };

                using (IDataReader reader = conn.ExecuteQuery(sql, p))
                {
                    images = reader.Deserialize(row => new UploadedImage
                    {
                        CorrelationId = row.GetInt32("CorrelationId"),
                        CompletedDate = new DateTime(row.GetInt64("CompletedDate")),
                        File = row.GetString("File")
                    }).ToArray();
                }

                CloseConn();

                return images;
            }
        }

        public string[] DeleteStaleImages(Vehicle vehicle)
        {
            lock (_sync)
            {
                SqliteConnection conn = OpenConn();

                string[] files;

                Dictionary<string, object> p = new Dictionary<string, object>
                {
                    { "CorrelationId", vehicle.Id }
                };
            
                // Paths of images logged for every vehicle other than the given one are read
                // before those rows are deleted, so the caller gets the files to remove; the files
                // themselves are not touched here.
                using (IDataReader reader = conn.ExecuteQuery("SELECT * FROM UploadedImages WHERE CorrelationId <> :CorrelationId", p))
                {
                    files = reader.Deserialize(row => row.GetString("File"))
                              .ToArray();
                }

                // Uses the same parameter as the select, so it removes the rows whose files were
                // just returned; no transaction wraps the two statements.
                conn.ExecuteNonQuery("DELETE FROM UploadedImages WHERE CorrelationId <> :CorrelationId", p);
                CloseConn();

                return files;
            }
        }
    }
}
