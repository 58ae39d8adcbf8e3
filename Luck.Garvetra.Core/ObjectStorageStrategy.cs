/*
 * Stores and lists a company's files in Alibaba Cloud OSS: uploads from posted files, Base64 text,
 * byte arrays, a local file or a memory stream, plus size totals, deletion and key listing. Each
 * call reads the access key, secret, bucket and endpoint from app settings and builds its own
 * OssClient. Upload methods build a key from a folder per purpose, the company id and either a
 * millisecond timestamp or the caller's file name, and take the MIME type and extension from
 * GetContentType. Most of them return a presigned URL when the bucket is private or a
 * root-relative path otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Aliyun.OSS;
using Luck.Common.Utility;
using System.IO;

namespace Luck.Garvetra.Core
{

    /// <summary>
    /// The GetFolderUrl implementations below map types 1, 2, 3, 5 and 6 to their own folders and
    /// send any other value to FileSys/Other without a company folder.
    /// </summary>
    public interface IObjectStorageStrategy
    {
        decimal GetFolderSize(int compId);
        void DeleteFile(string urlkey);
        /// <summary>
        /// 上传文件流
        /// </summary>
        /// <param name="type">1:产品图片 2:会员商品图片 3:其它</param>
        string GetFolderUrl(int type, int compId, HttpPostedFileBase imgFile);
        /// <summary>
        /// 上传base64
        /// </summary>
        string GetFolderUrl(int type, int compId, string fileName, string imgBase64);

        /// <summary>
        /// 文件写入OSS,返回URL
        /// </summary>
        string GetReportExcelUrl(int compId, string path);

        string GetReportExcelUrl(int compId, string path, HttpFileCollection imgFile);

        /// <summary>
        /// 文件导入OSS(会员信息,会员储值信息,会员积分信息)
        /// </summary>
        string GetImportExcelUrl(int compId, string path, MemoryStream ms);

        /// <summary>
        /// 文件写入OSS,返回URL
        /// </summary>
        string GetReportExcelUrl(int compId, string filename, byte[] fileContents);
        /// <summary>
        /// 其他文件,返回OSS地址
        /// </summary>
        string GetOtherUrl(int compId, string filename, byte[] fileContents);
        /// <summary>
        /// 保存二维码地址至Oss
        /// </summary>
        string GetRestaurantQRCodeUrl(int compId, string filename, byte[] fileContents);

        /// <summary>
        /// 写入Oss
        /// </summary>
        bool GetMpTemplateUrl(string compcode, string filename, string fileContents);

        List<string> GetFolderOSS(string prefix);
    }

    /// <summary>
    /// OSS存储策略类
    /// </summary>
    public class ObjectStorageStrategy : IObjectStorageStrategy
    {

        /// <summary>
        /// Sums the sizes of all objects listed, page by page, under the prefix "FileSys/{compId}/".
        /// </summary>
        public decimal GetFolderSize(int compId)
        {
            var size = (decimal)0;

            string accessKeyId = Configs.AppSettingsValue("AccessKeyID", "");
            string accessKeySecret = Configs.AppSettingsValue("AccessKeySecret", "");
            string bucket = Configs.AppSettingsValue("Bucket", "");
            string endpoint = string.Empty;

            // This client uses a fixed Hangzhou endpoint rather than the EndPoint setting that the
            // other methods read.
            var client = new OssClient("http://oss-cn-hangzhou.aliyuncs.com", accessKeyId, accessKeySecret);
            ObjectListing o = null;
            string nextMarker = string.Empty;
            // OSS returns object listings in pages. The marker from each page starts the next
            // request until IsTruncated is false.
            do
            {
                // The prefix ends in a slash, so company 5 does not also match the objects of
                // company 50.
                o = client.ListObjects(new ListObjectsRequest(bucket) { Marker = nextMarker, Prefix = "FileSys/" + compId + "/" });
                foreach (OssObjectSummary file in o.ObjectSummaries)
                {
                    size += file.Size;
                }
                nextMarker = o.NextMarker;
            } while (o.IsTruncated);
            // The byte total is divided by 1000, not 1024, so 2,500,000 bytes yields 2500. Of the
            // keys this class writes, only the FileSys/{compId}/MemCard/... key of
            // GetImportExcelUrl falls under this prefix.
            if (size > 0)
            {
                size = size / 1000;
            }

            return size;
        }
        public void DeleteFile(string urlkey)
        {
            string accessKeyId = Configs.AppSettingsValue("AccessKeyID", "");
            string accessKeySecret = Configs.AppSettingsValue("AccessKeySecret", "");
            string bucket = Configs.AppSettingsValue("Bucket", "");
            string endpoint = Configs.AppSettingsValue("EndPoint", "");
            string redirectPath = string.Empty;
            var client = new OssClient(endpoint, accessKeyId, accessKeySecret);
            // urlkey is used as the object key exactly as given, so it must match the key written
            // at upload, e.g. FileSys/Other/5/a.png.
            client.DeleteObject(bucket, urlkey);
        }

        /// <summary>
        /// Uploads a posted file to a folder chosen by type and returns a link. The extension comes
        /// from the file name, or from the posted content type when the name has no dot.
        /// </summary>
        public string GetFolderUrl(int type, int compId, HttpPostedFileBase imgFile)
        {
            string pathUrl = string.Empty;//返回URL

            string accessKeyId = Configs.AppSettingsValue("AccessKeyID", "");
            string accessKeySecret = Configs.AppSettingsValue("AccessKeySecret", "");
            string bucket = Configs.AppSettingsValue("Bucket", "");
            string endpoint = Configs.AppSettingsValue("EndPoint", "");
            string fileExt = string.Empty;
            var client = new OssClient(endpoint, accessKeyId, accessKeySecret);

            var metadata = new ObjectMetadata();
            // The content type stays empty unless one of the known extensions below matches.
            metadata.ContentType = string.Empty;

            // A file name without a dot falls back to the subtype of the posted content type:
            // image/png gives png, and a type with no slash is used whole.
            if (imgFile.FileName.Split('.').Length < 2)//无点字符时处理
            {
                fileExt = imgFile.ContentType.Split('/').Length == 2 ? imgFile.ContentType.Split('/')[1] : imgFile.ContentType.Split('/')[0];
                // Unlike GetContentType, this branch lowercases and also knows jpeg. An unknown
                // subtype still becomes the extension but leaves the content type empty.
                switch (fileExt.ToLower())
                {
                    case "gif":
                        metadata.ContentType = "image/gif";
                        break;
                    case "png":
                        metadata.ContentType = "image/png";
                        break;
                    case "jpg":
                        metadata.ContentType = "image/jpg";
                        break;
                    case "jpeg":
                        metadata.ContentType = "image/jpeg";
                        break;
                    case "rar":
                        metadata.ContentType = "application/octet-stream";
                        break;
                    case "zip":
                        metadata.ContentType = "application/zip";
                        break;
                    case "xls":
                        metadata.ContentType = "application/vnd.ms-excel";
                        break;
                    case "xlsx":
                        metadata.ContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
                        break;
                    default:
                        break;
                }

            }
            else
            {
                // With a dot, GetContentType matches the last segment case-sensitively, so
                // PHOTO.PNG keeps the extension PNG but gets no content type.
                metadata.ContentType = GetContentType(imgFile.FileName, out fileExt);
            }

            // Keys use a millisecond timestamp, so two uploads with the same extension to the same
            // folder in one millisecond share a key, and the later one overwrites the first. Type
            // 4 and any unlisted type drop the company id.
            switch (type)
            {
                case 1:
                    pathUrl = "FileSys/GoodsIMG/" + compId + "/" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + "." + fileExt;
                    break;
                case 2:
                    pathUrl = "FileSys/MemPhoto/" + compId + "/" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + "." + fileExt;
                    break;
                case 3:
                    pathUrl = "FileSys/Other/" + compId + "/" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + "." + fileExt;
                    break;
                case 5:
                    pathUrl = "mp/images/" + compId + "/" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + "." + fileExt;
                    break;
                case 6:
                    pathUrl = "SelfRechargeQrCode/" + compId + "/" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + "." + fileExt;
                    break;
                default:
                    pathUrl = "FileSys/Other/" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + "." + fileExt;
                    break;
            }

            client.PutObject(bucket, pathUrl, imgFile.InputStream, metadata);

            //检查OSS桶的访问权限
            var acl = client.GetBucketAcl(bucket);
            // The bucket ACL is fetched again on every upload. A public-read bucket gets the key
            // with a leading slash instead of a full URL.
            string redirectPath = string.Empty;
            if (acl.ACL == CannedAccessControlList.Private)
            {
                // The presigned link expires five minutes after this call, so it suits an
                // immediate download or preview, not storage.
                var req = client.GeneratePresignedUri(bucket, pathUrl, DateTime.Now.AddMinutes(5));
                redirectPath = req.AbsoluteUri;
            }
            else
            {
                redirectPath = "/" + pathUrl;
            }
            return redirectPath;
        }

        /// <summary>
        /// Follows the same key and URL rules as the posted-file overload, but the type and
        /// extension come only from fileName through GetContentType. A name without a dot gives a
        /// key that ends in a bare dot.
        /// </summary>
        public string GetFolderUrl(int type, int compId, string fileName, string imgBase64)
        {
            string pathUrl = string.Empty;//返回URL

            string accessKeyId = Configs.AppSettingsValue("AccessKeyID", "");
            string accessKeySecret = Configs.AppSettingsValue("AccessKeySecret", "");
            string bucket = Configs.AppSettingsValue("Bucket", "");
            string endpoint = Configs.AppSettingsValue("EndPoint", "");
            string fileExt = string.Empty;
            var client = new OssClient(endpoint, accessKeyId, accessKeySecret);

            var metadata = new ObjectMetadata();
            metadata.ContentType = GetContentType(fileName, out fileExt);

            switch (type)
            {
                case 1:
                    pathUrl = "FileSys/GoodsIMG/" + compId + "/" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + "." + fileExt;
                    break;
                case 2:
                    pathUrl = "FileSys/MemPhoto/" + compId + "/" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + "." + fileExt;
                    break;
                case 3:
                    pathUrl = "FileSys/Other/" + compId + "/" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + "." + fileExt;
                    break;
                case 5:
                    pathUrl = "mp/images/" + compId + "/" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + "." + fileExt;
                    break;
                case 6:
                    pathUrl = "SelfRechargeQrCode/" + compId + "/" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + "." + fileExt;
                    break;
                default:
                    pathUrl = "FileSys/Other/" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + "." + fileExt;
                    break;
            }
            // Convert.FromBase64String throws FormatException on text that is not plain Base64,
            // including text with a data: URI prefix. The key is already chosen at that point, but
            // nothing is uploaded.
            byte[] binaryDataResult = Convert.FromBase64String(imgBase64);
            MemoryStream stream = new MemoryStream(binaryDataResult);
            client.PutObject(bucket, pathUrl, stream, metadata);

            //检查OSS桶的访问权限
            var acl = client.GetBucketAcl(bucket);
            string redirectPath = string.Empty;
            if (acl.ACL == CannedAccessControlList.Private)
            {
                var req = client.GeneratePresignedUri(bucket, pathUrl, DateTime.Now.AddMinutes(5));
                redirectPath = req.AbsoluteUri;
            }
            else
            {
                redirectPath = "/" + pathUrl;
            }
            return redirectPath;
        }

        /// <summary>
        /// Uploads a file from local disk under FileSys/ReportExcel/{compId}/ with a timestamp
        /// name, then deletes the local copy.
        /// </summary>
        public string GetReportExcelUrl(int compId, string path)
        {
            string pathUrl = string.Empty;//返回URL

            string accessKeyId = Configs.AppSettingsValue("AccessKeyID", "");
            string accessKeySecret = Configs.AppSettingsValue("AccessKeySecret", "");
            string bucket = Configs.AppSettingsValue("Bucket", "");
            string endpoint = Configs.AppSettingsValue("EndPoint", "");
            string fileExt = string.Empty;
            var client = new OssClient(endpoint, accessKeyId, accessKeySecret);

            var metadata = new ObjectMetadata();
            metadata.ContentType = GetContentType(path, out fileExt);

            pathUrl = "FileSys/ReportExcel/" + compId + "/" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + "." + fileExt;
            // This overload takes the file path directly, so only the extension from
            // GetContentType is used. The local file is deleted only after PutObject returns, so a
            // failed upload leaves it on disk.
            client.PutObject(bucket, pathUrl, path);
            File.Delete(path);

            //检查OSS桶的访问权限
            var acl = client.GetBucketAcl(bucket);
            string redirectPath = string.Empty;
            if (acl.ACL == CannedAccessControlList.Private)
            {
                var req = client.GeneratePresignedUri(bucket, pathUrl, DateTime.Now.AddMinutes(5));
                redirectPath = req.AbsoluteUri;
            }
            else
            {
                redirectPath = "/" + pathUrl;
            }
            return redirectPath;
        }
        /// <summary>
        /// 上传二进制文件到OSS
        /// </summary>
        public string GetReportExcelUrl(int compId, string filename, byte[] fileContents)
        {
            string pathUrl = string.Empty;//返回URL

            string accessKeyId = Configs.AppSettingsValue("AccessKeyID", "");
            string accessKeySecret = Configs.AppSettingsValue("AccessKeySecret", "");
            string bucket = Configs.AppSettingsValue("Bucket", "");
            string endpoint = Configs.AppSettingsValue("EndPoint", "");
            string fileExt = string.Empty;
            var client = new OssClient(endpoint, accessKeyId, accessKeySecret);

            var metadata = new ObjectMetadata();
            // GetContentType supplies only the type here, because the key keeps filename whole
            // instead of rebuilding it from the extension.
            metadata.ContentType = GetContentType(filename, out fileExt);
            // The caller's file name is used as it stands, so uploading the same name again
            // replaces the earlier object for this company.
            pathUrl = "FileSys/ReportExcel/" + compId + "/" + filename;
            MemoryStream stream = new MemoryStream(fileContents);
            client.PutObject(bucket, pathUrl, stream, metadata);

            //检查OSS桶的访问权限
            var acl = client.GetBucketAcl(bucket);
            string redirectPath = string.Empty;
            if (acl.ACL == CannedAccessControlList.Private)
            {
                var req = client.GeneratePresignedUri(bucket, pathUrl, DateTime.Now.AddMinutes(5));
                redirectPath = req.AbsoluteUri;
            }
            else
            {
                redirectPath = "/" + pathUrl;
            }
            return redirectPath;
        }

        /// <summary>
        /// Works like the byte-array report upload but under FileSys/Other/{compId}/, keeping the
        /// caller's file name.
        /// </summary>
        public string GetOtherUrl(int compId, string filename, byte[] fileContents)
        {
            string pathUrl = string.Empty;//返回URL

            string accessKeyId = Configs.AppSettingsValue("AccessKeyID", "");
            string accessKeySecret = Configs.AppSettingsValue("AccessKeySecret", "");
            string bucket = Configs.AppSettingsValue("Bucket", "");
            string endpoint = Configs.AppSettingsValue("EndPoint", "");
            string fileExt = string.Empty;
            var client = new OssClient(endpoint, accessKeyId, accessKeySecret);

            var metadata = new ObjectMetadata();
            metadata.ContentType = GetContentType(filename, out fileExt);
            pathUrl = "FileSys/Other/" + compId + "/" + filename;
            MemoryStream stream = new MemoryStream(fileContents);
            client.PutObject(bucket, pathUrl, stream, metadata);

            //检查OSS桶的访问权限
            var acl = client.GetBucketAcl(bucket);
            string redirectPath = string.Empty;
            if (acl.ACL == CannedAccessControlList.Private)
            {
                var req = client.GeneratePresignedUri(bucket, pathUrl, DateTime.Now.AddMinutes(5));
                redirectPath = req.AbsoluteUri;
            }
            else
            {
                redirectPath = "/" + pathUrl;
            }
            return redirectPath;
        }

        /// <summary>
        /// The object key and content type come from filename, while the bytes come from the
        /// request's first file. An empty collection makes imgFile[0] throw.
        /// </summary>
        public string GetReportExcelUrl(int compId, string filename, HttpFileCollection imgFile)
        {
            string pathUrl = string.Empty;//返回URL

            string accessKeyId = Configs.AppSettingsValue("AccessKeyID", "");
            string accessKeySecret = Configs.AppSettingsValue("AccessKeySecret", "");
            string bucket = Configs.AppSettingsValue("Bucket", "");
            string endpoint = Configs.AppSettingsValue("EndPoint", "");
            string fileExt = string.Empty;
            var client = new OssClient(endpoint, accessKeyId, accessKeySecret);

            var metadata = new ObjectMetadata();
            metadata.ContentType = GetContentType(filename, out fileExt);
            pathUrl = "FileSys/ReportExcel/" + compId + "/" + filename;
            var stream = imgFile[0].InputStream;
            client.PutObject(bucket, pathUrl, stream, metadata);

            //检查OSS桶的访问权限
            var acl = client.GetBucketAcl(bucket);
            string redirectPath = string.Empty;
            if (acl.ACL == CannedAccessControlList.Private)
            {
                var req = client.GeneratePresignedUri(bucket, pathUrl, DateTime.Now.AddMinutes(5));
                redirectPath = req.AbsoluteUri;
            }
            else
            {
                redirectPath = "/" + pathUrl;
            }
            return redirectPath;
        }

        #region 微餐厅二维码上传OSS
        /// <summary>
        /// 保存二维码地址至Oss
        /// </summary>
        public string GetRestaurantQRCodeUrl(int compId, string filename, byte[] fileContents)
        {
            string pathUrl = string.Empty;//返回URL

            string accessKeyId = Configs.AppSettingsValue("AccessKeyID", "");
            string accessKeySecret = Configs.AppSettingsValue("AccessKeySecret", "");
            string bucket = Configs.AppSettingsValue("Bucket", "");
            string endpoint = Configs.AppSettingsValue("EndPoint", "");
            string fileExt = string.Empty;
            var client = new OssClient(endpoint, accessKeyId, accessKeySecret);

            var metadata = new ObjectMetadata();
            metadata.ContentType = GetContentType(filename, out fileExt);
            // QR images go under FileSys/RestaurantQRCode/{compId}/ with the caller's name, so
            // saving the same name again overwrites the earlier object.
            pathUrl = "FileSys/RestaurantQRCode/" + compId + "/" + filename;
            MemoryStream stream = new MemoryStream(fileContents);
            client.PutObject(bucket, pathUrl, stream, metadata);

            //检查OSS桶的访问权限
            var acl = client.GetBucketAcl(bucket);
            string redirectPath = string.Empty;
            if (acl.ACL == CannedAccessControlList.Private)
            {
                var req = client.GeneratePresignedUri(bucket, pathUrl, DateTime.Now.AddMinutes(5));
                redirectPath = req.AbsoluteUri;
            }
            else
            {
                redirectPath = "/" + pathUrl;
            }
            return redirectPath;
        }
        #endregion

        #region Excel导入OSS
        /// <summary>
        /// 导入数据上传OSS
        /// </summary>
        public string GetImportExcelUrl(int compId, string path, MemoryStream ms)
        {
            string accessKeyId = Configs.AppSettingsValue("AccessKeyID", "");
            string accessKeySecret = Configs.AppSettingsValue("AccessKeySecret", "");
            string bucket = Configs.AppSettingsValue("Bucket", "");
            string endpoint = Configs.AppSettingsValue("EndPoint", "");

            string fileExt = string.Empty;
            var client = new OssClient(endpoint, accessKeyId, accessKeySecret);
            var metadata = new ObjectMetadata();
            metadata.ContentType = GetContentType(path, out fileExt);

            // The extension is appended right after the fixed text with no dot, so an xlsx upload
            // ends in 模版xlsx. The method returns this key rather than a URL and makes no ACL
            // check.
            var pathUrl = "FileSys/" + compId + "/MemCard/Excel/" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + "数据批量导入模版" + fileExt;

            // The stream is rewound because a MemoryStream that was just written sits at its end,
            // and uploading from there would send nothing.
            ms.Seek(0, SeekOrigin.Begin);
            client.PutObject(bucket, pathUrl, ms, metadata);

            return pathUrl;
        }
        #endregion

        /// <summary>
        ///小程序模板文件上传OSS
        /// </summary>
        public bool GetMpTemplateUrl(string compcode, string filename, string fileContents)
        {
            // Uploads text content and reports success as a bool rather than returning a URL.
            string pathUrl = string.Empty;//返回URL

            string accessKeyId = Configs.AppSettingsValue("AccessKeyID", "");
            string accessKeySecret = Configs.AppSettingsValue("AccessKeySecret", "");
            string bucket = Configs.AppSettingsValue("Bucket", "");
            string endpoint = Configs.AppSettingsValue("EndPoint", "");
            string fileExt = string.Empty;
            try
            {
                var client = new OssClient(endpoint, accessKeyId, accessKeySecret);

                var metadata = new ObjectMetadata();
                metadata.ContentType = GetContentType(filename, out fileExt);
                // compcode is lowercased for the folder name. A null compcode throws inside the
                // try, so the method returns false as for any other failure.
                pathUrl = "templates/" + compcode.ToLower() + "/" + filename;
                // The text is stored as UTF-8 bytes without a byte order mark.
                MemoryStream stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(fileContents));
                client.PutObject(bucket, pathUrl, stream, metadata);
                return true;
            }
            catch
            {
                // Every failure, from creating the client to the upload, becomes false with no
                // detail.
                return false;
            }

        }

        /// <summary>
        /// Returns the keys under prefix across all listing pages and skips the folder placeholder
        /// prefix + "/". For prefix templates/abc it drops templates/abc/ and keeps
        /// templates/abc/x.json. A prefix without a trailing slash also matches keys such as
        /// templates/abcd/....
        /// </summary>
        public List<string> GetFolderOSS(string prefix)
        {

            string accessKeyId = Configs.AppSettingsValue("AccessKeyID", "");
            string accessKeySecret = Configs.AppSettingsValue("AccessKeySecret", "");
            string bucket = Configs.AppSettingsValue("Bucket", "");
            string endpoint = Configs.AppSettingsValue("EndPoint", "");

            var client = new OssClient(endpoint, accessKeyId, accessKeySecret);

            var filesArry = new List<string>();

            try
            {
                ObjectListing result = null;
                string nextMarker = string.Empty;
                do
                {
                    var listObjectsRequest = new ListObjectsRequest(bucket)
                    {
                        Marker = nextMarker,
                        Prefix = prefix
                    };
                    result = client.ListObjects(listObjectsRequest);

                    foreach (var summary in result.ObjectSummaries)
                    {
                        if (!summary.Key.Equals(prefix + "/"))
                            filesArry.Add(summary.Key);
                    }
                    // Update the nextMarker value of the next request with result.NextMarker value.
                    nextMarker = result.NextMarker;
                } while (result.IsTruncated);

            }
            catch
            {

            }
            // Any listing error is swallowed, so the caller gets the keys gathered before the
            // failure, which may be none.
            return filesArry;
        }
        /// <summary>
        /// 根据文件名获取对应的MIME Type
        /// </summary>
        /// <param name="fileName">文件名，如3.png</param>
        /// <returns>MIME类型，如image/jpeg</returns>
        private static string GetContentType(string fileName, out string fileExt)
        {
            // The extension is the text after the last dot and is compared case-sensitively:
            // report.v2.xlsx gives xlsx and the spreadsheet type, a.jpeg keeps jpeg with an empty
            // type, and a name with no dot leaves both empty. A null name throws.
            fileExt = string.Empty;
            string[] exts = fileName.Split('.');
            string getType = string.Empty;
            if (exts.Length >= 2)
            {
                fileExt = exts[exts.Length - 1];
                switch (exts[exts.Length - 1])
                {
                    case "gif":
                        getType = "image/gif";
                        break;
                    case "png":
                        getType = "image/png";
                        break;
                    case "jpg":
                        getType = "image/jpg";
                        break;
                    case "rar":
                        getType = "application/octet-stream";
                        break;
                    case "zip":
                        getType = "application/zip";
                        break;
                    case "xls":
                        getType = "application/vnd.ms-excel";
                        break;
                    case "xlsx":
                        getType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
                        break;
                    case "json":
                        getType = "application/json";
                        break;
                    default:
                        break;
                }
            }
            return getType;
        }
    }

}
