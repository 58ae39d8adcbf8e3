// Stand-in for the Aliyun OSS SDK (not served): the request and result types the code uses.
using System.Collections.Generic;

namespace Aliyun.OSS
{
    /// <summary>
    /// Only ContentType here; the SDK's ObjectMetadata also carries length and user metadata.
    /// </summary>
    public class ObjectMetadata
    {
        public string ContentType { get; set; }
    }

    public enum CannedAccessControlList
    {
        Private,
        PublicRead,
        PublicReadWrite
    }

    public class AccessControlList
    {
        public CannedAccessControlList ACL { get; set; }
    }

    public class ListObjectsRequest
    {
        public ListObjectsRequest(string bucketName)
        {
            BucketName = bucketName;
        }

        public string BucketName { get; private set; }
        public string Prefix { get; set; }
        public string Marker { get; set; }
    }

    public class OssObjectSummary
    {
        public string BucketName { get; set; }
        public string Key { get; set; }
        public long Size { get; set; }
    }

    public class ObjectListing
    {
        internal readonly List<OssObjectSummary> Summaries = new List<OssObjectSummary>();

        public IEnumerable<OssObjectSummary> ObjectSummaries
        {
            get { return Summaries; }
        }

        public bool IsTruncated { get; set; }
        public string NextMarker { get; set; }
    }
}
