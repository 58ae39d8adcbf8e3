// Stand-in for the Aliyun OSS SDK (not served): OssClient with the calls the code makes, over the
// OSS REST form (virtual-hosted bucket: http://BUCKET.ENDPOINT/KEY), signed with the access key:
//   PUT    /KEY                 body = the object, Content-Type from ObjectMetadata     -> 200
//   DELETE /KEY                                                                         -> 204
//   GET    /?acl                -> <AccessControlPolicy><AccessControlList><Grant>private|public-read|public-read-write</Grant>...
//   GET    /?prefix=P&marker=M  -> <ListBucketResult><IsTruncated>true|false</IsTruncated><NextMarker>..</NextMarker>
//                                  <Contents><Key>..</Key><Size>bytes</Size></Contents>*</ListBucketResult>
// Every request carries Date and Authorization: "OSS KEYID:base64(HMAC-SHA1(SECRET, VERB\nMD5\nTYPE\nDATE\n/BUCKET/KEY[?acl]))".
// A presigned URL is http://BUCKET.ENDPOINT/KEY?OSSAccessKeyId=..&Expires=UNIXTIME&Signature=..
// (the same string with Expires for DATE). A non-2xx answer throws WebException.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace Aliyun.OSS
{
    public class OssClient
    {
        private readonly Uri _endpoint;
        private readonly string _accessKeyId;
        private readonly string _accessKeySecret;

        public OssClient(string endpoint, string accessKeyId, string accessKeySecret)
        {
            _endpoint = new Uri(endpoint.Contains("://") ? endpoint : "http://" + endpoint);
            _accessKeyId = accessKeyId;
            _accessKeySecret = accessKeySecret;
        }

        /// <summary>
        /// Returns nothing here; the SDK's PutObject returns a PutObjectResult carrying the ETag.
        /// </summary>
        public void PutObject(string bucketName, string key, Stream content, ObjectMetadata metadata)
        {
            var ms = new MemoryStream();
            content.CopyTo(ms);
            Send("PUT", bucketName, key, null, metadata == null ? null : metadata.ContentType, ms.ToArray());
        }

        public void PutObject(string bucketName, string key, string fileToUpload)
        {
            Send("PUT", bucketName, key, null, null, File.ReadAllBytes(fileToUpload));
        }

        public void DeleteObject(string bucketName, string key)
        {
            Send("DELETE", bucketName, key, null, null, null);
        }

        public AccessControlList GetBucketAcl(string bucketName)
        {
            var xml = XDocument.Parse(Send("GET", bucketName, "", "acl", null, null));
            var grant = (string)Find(xml.Root, "Grant");
            var acl = new AccessControlList { ACL = CannedAccessControlList.Private };
            if (grant == "public-read") acl.ACL = CannedAccessControlList.PublicRead;
            else if (grant == "public-read-write") acl.ACL = CannedAccessControlList.PublicReadWrite;
            return acl;
        }

        public ObjectListing ListObjects(string bucketName, string prefix)
        {
            return ListObjects(new ListObjectsRequest(bucketName) { Prefix = prefix });
        }

        public ObjectListing ListObjects(ListObjectsRequest listObjectsRequest)
        {
            var query = new List<string>();
            if (!string.IsNullOrEmpty(listObjectsRequest.Prefix)) query.Add("prefix=" + Uri.EscapeDataString(listObjectsRequest.Prefix));
            if (!string.IsNullOrEmpty(listObjectsRequest.Marker)) query.Add("marker=" + Uri.EscapeDataString(listObjectsRequest.Marker));
            var xml = XDocument.Parse(Send("GET", listObjectsRequest.BucketName, "", string.Join("&", query), null, null)).Root;
            var listing = new ObjectListing
            {
                IsTruncated = string.Equals((string)Find(xml, "IsTruncated"), "true", StringComparison.OrdinalIgnoreCase),
                NextMarker = (string)Find(xml, "NextMarker")
            };
            foreach (var contents in xml.Elements())
            {
                if (contents.Name.LocalName == "Contents")
                {
                    listing.Summaries.Add(new OssObjectSummary
                    {
                        BucketName = listObjectsRequest.BucketName,
                        Key = (string)Find(contents, "Key"),
                        Size = long.Parse((string)Find(contents, "Size") ?? "0")
                    });
                }
            }
            return listing;
        }

        public Uri GeneratePresignedUri(string bucketName, string key, DateTime expiration)
        {
            var expires = ((long)(expiration.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds).ToString();
            var signature = Sign("GET\n\n\n" + expires + "\n/" + bucketName + "/" + key);
            return new Uri(ObjectUri(bucketName, key) + "?OSSAccessKeyId=" + Uri.EscapeDataString(_accessKeyId) + "&Expires=" + expires + "&Signature=" + Uri.EscapeDataString(signature));
        }

        private string Send(string method, string bucketName, string key, string query, string contentType, byte[] body)
        {
            var date = DateTime.UtcNow.ToString("r");
            var resource = "/" + bucketName + "/" + key + (query == "acl" ? "?acl" : "");
            var headers = new WebHeaderCollection();
            headers["Date"] = date;
            if (!string.IsNullOrEmpty(contentType)) headers["Content-Type"] = contentType;
            headers["Authorization"] = "OSS " + _accessKeyId + ":" + Sign(method + "\n\n" + (contentType ?? "") + "\n" + date + "\n" + resource);
            var url = ObjectUri(bucketName, key) + (string.IsNullOrEmpty(query) ? "" : "?" + query);
            // A failed request surfaces as WebException here, where the SDK throws OssException.
            return StandInHttp.Send(method, new Uri(url), headers, body);
        }

        private string ObjectUri(string bucketName, string key)
        {
            var port = _endpoint.IsDefaultPort ? "" : ":" + _endpoint.Port;
            var path = string.Join("/", Array.ConvertAll(key.Split('/'), Uri.EscapeDataString));
            return _endpoint.Scheme + "://" + bucketName + "." + _endpoint.Host + port + "/" + path;
        }

        private string Sign(string stringToSign)
        {
            using (var hmac = new HMACSHA1(Encoding.UTF8.GetBytes(_accessKeySecret ?? "")))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(stringToSign)));
            }
        }

        private static XElement Find(XElement parent, string name)
        {
            foreach (var e in parent.Descendants())
            {
                if (e.Name.LocalName == name) return e;
            }
            return null;
        }
    }
}
