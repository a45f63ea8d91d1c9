/*
 * Plain data holders for an image queue: a job owns an array of items, and both the job and each
 * item carry their own status and progress.
 */
using System;

namespace LorleTro.Common.Controller
{
    public class ImageQueueJob
    {
        public string Id { get; set; }
        public DateTime Created { get; set; }
        public int CorrelationId { get; set; }
        public string VehicleTitle { get; set; }
        public ImageQueueStatus Status { get; set; }
        public ImageQueueItem[] Items { get; set; }
        /// <summary>
        /// Progress is a float here, while each item's Progress is a double.
        /// </summary>
        public float Progress { get; set; }
    }

    public class ImageQueueItem
    {
        public string Id { get; set; }
        public ImageQueueStatus Status { get; set; }
        public string File { get; set; }
        public double Progress { get; set; }
        public long FileSize { get; set; }
    }
}
