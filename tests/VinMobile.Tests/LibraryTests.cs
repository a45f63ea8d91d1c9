/*
 * Tests the library's HTTP client, result parsing, Global lookups, the photo queue and bitmap
 * handling against real loopback servers and temporary folders. Serve opens an HttpListener on a
 * free port for exactly one request, records what arrived in a Hit, and replies with the given
 * status, body and optional AuthToken header while the call under test runs. The queue tests point
 * HOME at a fresh temp folder and Global.BaseUrl at a local listener, restoring both in finally
 * blocks. JpegWithOrientation6 builds the rotated test photo used by both the queue test and the
 * bitmap test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using LorleTro.Common;
using LorleTro.Common.Controller;
using LorleTro.Common.Model;
using LorleTro.Common.Util;
using LorleTro.Models;
using SkiaSharp;
using Xunit;

namespace VinMobile.Tests
{
    /// <summary>
    /// DisableParallelization keeps this collection from running beside any other collection, since
    /// its tests write the process-wide Global state.
    /// </summary>
    [CollectionDefinition("LibraryGlobals", DisableParallelization = true)]
    public class LibraryGlobalsCollection { }

    /// <summary>
    /// The library's rules that the jobs rest on. Global is process-wide, so these run alone.
    /// </summary>
    [Collection("LibraryGlobals")]
    public class LibraryTests
    {
        /// <summary>
        /// What the server saw: method, path with query, content type, the two credential headers
        /// and the raw body.
        /// </summary>
        class Hit { public string Method, Url, ContentType, Token, Password; public byte[] Body; }

        /// <summary>
        /// Serves one request on a loopback port with the given status, headers and body.
        /// </summary>
        static async Task<(string reply, Hit hit)> Serve(int status, string body, Func<string, Task<string>> call, string authToken = null)
        {
            // Binding port 0 makes the OS choose a free port, which is read and released for the
            // HttpListener.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
                listener.Start();
                var hit = new Hit();
                var serve = Task.Run(async () =>
                {
                    // Handles only the first request; the body is read in full before the reply so
                    // the Hit is complete.
                    var ctx = await listener.GetContextAsync();
                    var ms = new MemoryStream();
                    ctx.Request.InputStream.CopyTo(ms);
                    hit.Method = ctx.Request.HttpMethod;
                    hit.Url = ctx.Request.Url.PathAndQuery;
                    hit.ContentType = ctx.Request.ContentType;
                    hit.Token = ctx.Request.Headers["Vin-Token"];
                    hit.Password = ctx.Request.Headers["Vin-Password"];
                    hit.Body = ms.ToArray();
                    ctx.Response.StatusCode = status;
                    if (authToken != null) ctx.Response.Headers["AuthToken"] = authToken;
                    var bytes = Encoding.UTF8.GetBytes(body);
                    ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    ctx.Response.Close();
                });
                var reply = await call(string.Format("http://127.0.0.1:{0}/", port));
                // Awaiting the server task after the call guarantees the Hit is filled before it
                // is returned and surfaces any error raised while serving.
                await serve;
                return (reply, hit);
            }
        }

        [Fact]
        public async Task RestClient_ErrorBodiesComeBack_AndAuthTokenReplacesKey()
        {
            // Key and password are set first so the request's credential headers can be checked.
            Global.Key = "old-token";
            Global.CurrentUserPassword = "pw";
            // Request2 with only a URL sends a GET; the 500 body comes back as text, and the
            // reply's AuthToken header replaces Global.Key.
            var (reply, hit) = await Serve(500, "{\"Success\":false}", url => RestClient.Request2(url + "CRM.ServiceBase/users/search"), "new-token");
            Assert.Equal("{\"Success\":false}", reply);
            Assert.Equal("GET", hit.Method);
            Assert.Equal("old-token", hit.Token);
            Assert.Equal("pw", hit.Password);
            Assert.Equal("new-token", Global.Key);

            // A 401 body parses like a success: its last message's code decides AuthFailure.
            var body = "{\"Success\":false,\"Messages\":[{\"ErrorCode\":\"500\",\"ErrorMessage\":\"a\"},{\"ErrorCode\":\"401\",\"ErrorMessage\":\"expired\"}]}";
            (reply, hit) = await Serve(401, body, url => RestClient.Request2(url));
            // Parsing the reply is what sets Global.AuthFailure and ErrorMessage.
            var result = new ServiceResult(reply);
            Assert.False(result.Success);
            Assert.True(Global.AuthFailure);
            Assert.Equal("expired", Global.ErrorMessage);
            // This reply had no AuthToken header, so the key is kept.
            Assert.Equal("new-token", Global.Key);

            // A successful reply with no messages clears AuthFailure and resets ErrorCode to "0".
            new ServiceResult("{\"Success\":true,\"Messages\":[]}");
            Assert.False(Global.AuthFailure);
            Assert.Equal("0", Global.ErrorCode);

            // A JSON write sends no credentials.
            (reply, hit) = await Serve(200, "{}", url => RestClient.Request2("POST", "application/json", null, "{\"a\":1}", url));
            Assert.Null(hit.Token);
            Assert.Equal("{\"a\":1}", Encoding.UTF8.GetString(hit.Body));
        }

        [Fact]
        public void ServiceResult_PageBodyFails_NullEntriesReadAsAbsent()
        {
            const string page = "<html><body>Server Error</body></html>";
            // Text that is not JSON parses as a failure whether read by the constructor or by
            // ParseResult.
            Assert.False(new ServiceResult(page).Success);
            Assert.False(ServiceResult.ParseResult<ServiceResult>(page).Success);
            var call = new CallTrackingResult();
            call.ParseJson("{\"Success\":false,\"Data\":null}");
            Assert.Null(call.Data);
            // GetList gives an empty list, not null, when Data is null.
            Assert.Empty(ServiceResult.GetList<Lookup>(new ServiceResult("{\"Success\":true,\"Data\":null}")));
            // A dealer without call tracking and a user without a dealer list.
            var login = ServiceResult.ParseResult<LoginResult>("{\"Success\":true,\"Data\":{\"DealerID\":10,\"Dealers\":null,\"DealerCallTrackingSettings\":null}}");
            // With Dealers null, the list is built as one entry from DealerID.
            Assert.Equal(10, Assert.Single(login.Data.Dealers).DealerId);
            Assert.Null(login.Data.DealerCallTrackingSettings);
        }

        [Fact]
        public async Task RestClient_Request3_SendsOneMultipartPart()
        {
            // A short byte array whose contents only need to arrive unchanged.
            var jpeg = new byte[] { 0xFF, 0xD8, 1, 2, 3, 0xFF, 0xD9 };
            var (reply, hit) = await Serve(200, "{\"Success\":true,\"Data\":true}",
                url => RestClient.Request3("POST", "image/jpeg", new MemoryStream(jpeg), url + "x/?id=5"));
            // The fixed boundary the client writes, compared as a literal.
            const string boundary = "-------------------------0112358130112358130112358314159265358979666";
            Assert.Equal("multipart/form-data; boundary=" + boundary, hit.ContentType);
            Assert.Equal("/x/?id=5", hit.Url);
            var head = Encoding.ASCII.GetBytes("--" + boundary + "\r\nContent-Disposition: form-data; name=\"licenseImage\"; filename=\"licenseImageX.jpg\"\r\nContent-Type: image/jpeg\r\n\r\n");
            var tail = Encoding.ASCII.GetBytes("\r\n--" + boundary + "--\r\n");
            // The body must be exactly one part named licenseImage, the raw bytes, then the
            // closing boundary, whatever the URL.
            Assert.Equal(head.Concat(jpeg).Concat(tail).ToArray(), hit.Body);
            Assert.True(ServiceResult.ParseResult<ServiceResult<bool>>(reply).Success);
        }

        [Fact]
        public void Global_LookupsGoAbsentOnDealerSwitch()
        {
            // Lookups belong to the dealer that was current when they were set; an empty States
            // list counts as absent.
            Global.DealerId = 10;
            Global.LeadSources = new List<Lookup> { new Lookup { Id = "1", Name = "Web" } };
            Global.States = new List<Lookup>();
            Assert.True(Global.HasLeadSources);
            Assert.False(Global.HasStates);

            Global.DealerId = 11;
            // After a dealer switch the stale list is still held but reported absent, and
            // switching back makes it present again.
            Assert.False(Global.HasLeadSources);
            Assert.Single(Global.LeadSources);

            Global.DealerId = 10;
            Assert.True(Global.HasLeadSources);
        }

        [Fact]
        public void ImageQueuePersistor_RoundTripsJobsAndUploads()
        {
            var old = Environment.GetEnvironmentVariable("HOME");
            var home = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            // Pointing HOME at a fresh folder keeps the persistor's store apart from other runs.
            Environment.SetEnvironmentVariable("HOME", home);
            // The Create option makes the documents folder under the new HOME before the persistor
            // is built.
            Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.Create);
            try
            {
                var db = new ImageQueuePersistor();
                // Each job has two items: the first Completed with size 100 and the second Faulted
                // with size 101.
                Func<int, string, ImageQueueJob> job = (vehicle, title) => new ImageQueueJob
                {
                    Id = Guid.NewGuid().ToString(), Created = new DateTime(2024, 5, 1, 10, 0, 0), CorrelationId = vehicle, VehicleTitle = title, Status = ImageQueueStatus.Uploading,
                    Items = new[] { "/p/a.jpg", "/p/b.jpg" }.Select((f, i) => new ImageQueueItem { Id = Guid.NewGuid().ToString(), File = f, FileSize = 100 + i, Status = i == 0 ? ImageQueueStatus.Completed : ImageQueueStatus.Faulted }).ToArray()
                };
                var a = job(7, "2019 Car");
                var b = job(8, null);
                db.SaveImageQueue(new[] { a, b });
                // Saving a again after the whole queue must replace it: vehicle 7 still has a
                // single job and the store two.
                db.SaveImageQueueJob(a);

                var read = db.ListImageQueueJobsByVehicle(7).Single();
                Assert.Equal(a.Id, read.Id);
                Assert.Equal(a.Created, read.Created);
                Assert.Equal("2019 Car", read.VehicleTitle);
                Assert.Equal(ImageQueueStatus.Uploading, read.Status);
                Assert.Equal(a.Items.Select(i => (i.Id, i.File, i.FileSize, i.Status)), read.Items.Select(i => (i.Id, i.File, i.FileSize, i.Status)));
                Assert.Equal(2, db.ListImageQueueJobs().Length);
                // A null vehicle title survives the round trip.
                Assert.Null(db.ListImageQueueJobsByVehicle(8).Single().VehicleTitle);

                db.AddUploadedImage(new UploadedImage { CorrelationId = 7, CompletedDate = new DateTime(2024, 5, 2), File = "/p/a.jpg" });
                db.AddUploadedImage(new UploadedImage { CorrelationId = 9, CompletedDate = new DateTime(2024, 5, 3), File = "/p/old.jpg" });
                Assert.Equal(new DateTime(2024, 5, 2), db.ListUploadedImages(7).Single().CompletedDate);
                // Here the record of vehicle 9 is returned and removed, while vehicle 7's own
                // record stays.
                Assert.Equal(new[] { "/p/old.jpg" }, db.DeleteStaleImages(new Vehicle { Id = 7 }));
                Assert.Empty(db.ListUploadedImages(9));
                Assert.Single(db.ListUploadedImages(7));
            }
            finally
            {
                // Removes the temp store and restores HOME even when an assert failed.
                Directory.Delete(home, true);
                Environment.SetEnvironmentVariable("HOME", old);
            }
        }

        /// <summary>
        /// Serves as both settings and connectivity: wifi-only is off and the status is always
        /// online on wifi, so uploads start at once; the event has empty handlers because the
        /// status never changes.
        /// </summary>
        class Online : ISettingsProvider, IConnectivityInfo
        {
            public bool IsWifiOnly { get { return false; } }
            public ConnectivityStatus Status { get { return ConnectivityStatus.OnlineWifi; } }
            public event EventHandler<ConnectivityEventArgs> ConnectivityChanged { add { } remove { } }
        }

        [Fact]
        public async Task ImageQueueController_UploadDoneOnTheLastTry_LeavesTheQueue()
        {
            // HOME and BaseUrl are saved so the finally block can put them back.
            var (oldHome, oldBase) = (Environment.GetEnvironmentVariable("HOME"), Global.BaseUrl);
            var home = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Environment.SetEnvironmentVariable("HOME", home);
            Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.Create);
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            // BaseUrl points at a free loopback port that the listener below takes.
            Global.BaseUrl = string.Format("http://127.0.0.1:{0}/", ((IPEndPoint)probe.LocalEndpoint).Port);
            probe.Stop();
            var photo = JpegWithOrientation6();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(Global.BaseUrl);
                listener.Start();
                // The upload fails twice, then the third try gets a photo id.
                var serve = Task.Run(async () =>
                {
                    // The controller must send three requests; if it stops early, WaitAsync fails
                    // the test after ten seconds.
                    foreach (var id in new[] { -1, -1, 7 })
                    {
                        var ctx = await listener.GetContextAsync();
                        // The upload body is drained before the reply is written.
                        ctx.Request.InputStream.CopyTo(Stream.Null);
                        var bytes = Encoding.UTF8.GetBytes("{\"PhotoID\":" + id + "}");
                        ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                        ctx.Response.Close();
                    }
                });
                try
                {
                    var db = new ImageQueuePersistor();
                    // One Online object fills both the settings and the connectivity roles.
                    var queue = new ImageQueueController(db, new Online(), new Online());
                    queue.EnqueuePhotos(7, "2019 Car", new[] { photo });
                    await serve.WaitAsync(TimeSpan.FromSeconds(10));
                    // Done once the job has left both the queue and its saved copy.
                    for (int i = 0; i < 50 && !(queue.Queue.IsEmpty && db.ListImageQueueJobs().Length == 0); i++) await Task.Delay(100);
                    Assert.True(queue.Queue.IsEmpty);
                    // After success the photo is recorded as uploaded for vehicle 7 under its
                    // original path.
                    Assert.Equal(new[] { photo }, db.ListUploadedImages(7).Select(i => i.File));
                }
                finally
                {
                    // The photo, the temp store, HOME and BaseUrl are all cleaned up or restored
                    // even on failure.
                    File.Delete(photo);
                    Directory.Delete(home, true);
                    Environment.SetEnvironmentVariable("HOME", oldHome);
                    Global.BaseUrl = oldBase;
                }
            }
        }

        /// <summary>
        /// A 40x20 JPEG, red left half and blue right, with Exif orientation 6 (turn 90 degrees
        /// clockwise to view).
        /// </summary>
        static string JpegWithOrientation6()
        {
            byte[] jpeg;
            using (var bmp = new SKBitmap(40, 20))
            using (var canvas = new SKCanvas(bmp))
            {
                // Blue fills the 40x20 canvas, then the left 20x20 square is painted red.
                canvas.Clear(SKColors.Blue);
                canvas.DrawRect(0, 0, 20, 20, new SKPaint { Color = SKColors.Red });
                jpeg = bmp.Encode(SKEncodedImageFormat.Jpeg, 95).ToArray();
            }
            var tiff = new byte[] { (byte)'M', (byte)'M', 0, 42, 0, 0, 0, 8, 0, 1, 0x01, 0x12, 0, 3, 0, 0, 0, 1, 0, 6, 0, 0, 0, 0, 0, 0, 0, 0 };
            // The segment length counts its own two bytes, the six-byte Exif header and the TIFF
            // bytes: 2 + 6 + 28 = 36, so one low byte is enough.
            var app1 = new byte[] { 0xFF, 0xE1, 0, (byte)(2 + 6 + tiff.Length) }.Concat(Encoding.ASCII.GetBytes("Exif\0\0")).Concat(tiff);
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".jpg");
            // The Exif segment goes right after the first two bytes, the JPEG start marker, ahead
            // of the encoder's own segments.
            File.WriteAllBytes(path, jpeg.Take(2).Concat(app1).Concat(jpeg.Skip(2)).ToArray());
            return path;
        }

        [Fact]
        public void XBitmap_ReadsExifOrientation_ScalesAndRotates()
        {
            var path = JpegWithOrientation6();
            try
            {
                // Sampling by 2 halves each side, 40x20 to 20x10, and leaves the orientation
                // unapplied.
                using (var sampled = XBitmap.FromFile(path, 2))
                    Assert.Equal((20, 10), (sampled.Width, sampled.Height));

                using (var bitmap = XBitmap.FromFile(path))
                using (var scaled = XBitmapUtil.ScaleImage(bitmap, 20))
                using (var rotated = XBitmapUtil.Rotate(scaled, -bitmap.OrientationRadians))
                {
                    // The raw pixels stay 40x20, but the reader reports the Exif orientation as
                    // 270 degrees.
                    Assert.Equal(270, bitmap.OrientationDegrees);
                    Assert.Equal((40, 20), (bitmap.Width, bitmap.Height));
                    // Scaling keeps the aspect, 40x20 becoming 20x10; turning by the negative
                    // orientation angle then gives the upright 10x20.
                    Assert.Equal((20, 10), (scaled.Width, scaled.Height));
                    Assert.Equal((10, 20), (rotated.Width, rotated.Height));

                    // The upload path: a JPEG whose top is the former left (red) half.
                    using (var back = SKBitmap.Decode(rotated.Compress(XBitmap.ImageFormat.Jpeg)))
                    {
                        Assert.Equal((10, 20), (back.Width, back.Height));
                        // A point near the top must be red and one near the bottom blue; the loose
                        // thresholds allow for JPEG colour loss.
                        Assert.True(back.GetPixel(5, 3).Red > 200 && back.GetPixel(5, 3).Blue < 60);
                        Assert.True(back.GetPixel(5, 16).Blue > 200 && back.GetPixel(5, 16).Red < 60);
                    }
                }
            }
            finally
            {
                // Deletes the temp photo even when an assert fails.
                File.Delete(path);
            }
        }
    }
}
