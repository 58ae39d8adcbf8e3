/*
 * Uploads, lists, sizes and deletes objects in an Aliyun OSS bucket, using one bucket name and key
 * pair read from app settings on every call. No method keeps state: each one builds a fresh
 * OssClient, works out an object key from a folder prefix, a company id and either a millisecond
 * timestamp or the caller's file name, and then calls the SDK. Most upload methods end the same
 * way: they read the bucket ACL and return either a presigned URL or the key with a leading slash.
 * GetContentType is the shared helper that maps a file name's last dot-separated part to the
 * extension used in keys and the content type stored with the object.
 */
using Aliyun.OSS;
using Luck.Garvetra.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;

namespace Luck.Garvetra.ObjectStorageStrategy.OSS
{
    public class ObjectStorageStrategy : IObjectStorageStrategy
    {
        /// <summary>
        ///  查询指定目录占用大小
        /// </summary>
        /// <param name="compId"></param>
        /// <returns></returns>
        public decimal GetFolderSize(int compId)
        {
            // Running total of object sizes in bytes; it stays 0 when the prefix holds no objects.
            decimal resultValue = 0;
            var accessKeyId = Configs.AppSettingsValue("AccessKeyID", "");
            var accessKeySecret = Configs.AppSettingsValue("AccessKeySecret", "");
            var bucketName = Configs.AppSettingsValue("Bucket", "");
            var ossEndPoint = string.Empty;
            // This client uses a fixed region endpoint, not the EndPoint setting that every other
            // method reads.
            var client = new OssClient("http://oss-cn-hangzhou.aliyuncs.com", accessKeyId, accessKeySecret);
            ObjectListing objectListing = null;
            // An empty marker starts the listing at the first key; each later page starts where
            // the previous page's NextMarker points.
            string marker = string.Empty;
            do
            {
                var listObjectsRequest = new ListObjectsRequest(bucketName);
                listObjectsRequest.Marker = marker;
                // Only keys directly under "FileSys/{compId}/" are counted. Of the upload methods
                // here, only GetImportExcelUrl writes under this prefix; the others write under
                // "FileSys/GoodsIMG/…", "FileSys/Other/…" and similar paths, which this prefix
                // does not match.
                listObjectsRequest.Prefix = "FileSys/" + compId.ToString() + "/";
                objectListing = client.ListObjects(listObjectsRequest);
                foreach (var objectLi in objectListing.ObjectSummaries)
                {
                    resultValue += objectLi.Size;
                }
                // The loop runs again while OSS reports a truncated page, so listings longer than
                // one page are still added up in full.
                marker = objectListing.NextMarker;
            } while (objectListing.IsTruncated);

            // The guard only skips a division of zero. A positive total is divided by 1000: for
            // example, 2500 bytes becomes 2.5.
            if (resultValue > 0)
            {
                resultValue = resultValue / 1000;
            }
            return resultValue;
        }

        /// <summary>
        ///  删除源图片对应oss图片
        /// </summary>
        /// <param name="urlkey">oss路径/images/拼接图片url</param>
        public void DeleteFile(string urlkey)
        {
            var accessKeyId = Configs.AppSettingsValue("AccessKeyID", "");
            var accessKeySecret = Configs.AppSettingsValue("AccessKeySecret", "");
            var bucketName = Configs.AppSettingsValue("Bucket", "");
            var ossEndPoint = Configs.AppSettingsValue("EndPoint", "");
            var client = new OssClient(ossEndPoint, accessKeyId, accessKeySecret);
            // The key is passed unchanged, so the caller must give the object key itself: no
            // leading slash and no host.
            client.DeleteObject(bucketName, urlkey);
        }

        /// <summary>
        ///  1、上传文件到OSS指定目录里
        /// </summary>
        /// <param name="type">1：商品；2：会员；3：其它；5：微喵</param>
        /// <param name="compId">公司id</param>
        /// <param name="imgFile">需要上传的文件</param>
        /// <returns>获取上传后路径--共享读</returns>
        public string GetFolderUrl(int type, int compId, HttpPostedFileBase imgFile)
        {
            string filepath = string.Empty;
            var accessKeyId = Configs.AppSettingsValue("AccessKeyID", "");
            var accessKeySecret = Configs.AppSettingsValue("AccessKeySecret", "");
            var bucketName = Configs.AppSettingsValue("Bucket", "");
            var ossEndPoint = Configs.AppSettingsValue("EndPoint", "");
            var fileExt = string.Empty;

            var client = new OssClient(ossEndPoint, accessKeyId, accessKeySecret);

            ObjectMetadata objectMeta = new ObjectMetadata();

            objectMeta.ContentType = string.Empty;
            // A file name with no dot splits into a single part. In that case the extension is
            // taken from the posted MIME type instead: "image/png" splits into two parts and gives
            // "png", while a type with no slash is used whole.
            if (imgFile.FileName.Split('.').Length < 2)
            {
                fileExt = imgFile.ContentType.Split('/').Length == 2 ? imgFile.ContentType.Split('/')[1] : imgFile.ContentType.Split('/')[0];
                // The extension is lowercased only for this switch. An unlisted extension leaves
                // ContentType empty, and the extension is still used in the key.
                switch (fileExt.ToLower())
                {
                    case "gif": objectMeta.ContentType = "image/gif"; break;
                    case "png": objectMeta.ContentType = "image/png"; break;
                    case "jpg": objectMeta.ContentType = "image/jpg"; break;
                    case "jpeg": objectMeta.ContentType = "image/jpeg"; break;
                    case "rar": objectMeta.ContentType = "application/octet-stream"; break;
                    case "zip": objectMeta.ContentType = "application/zip"; break;
                    case "xls": objectMeta.ContentType = "application/vnd.ms-excel"; break;
                    case "xlsx": objectMeta.ContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet"; break;
                }
            }
            else
            {
                // With a dot in the name, the last dot-separated part becomes the extension.
                // Unlike the branch above, GetContentType compares case-sensitively and has no
                // "jpeg" case.
                objectMeta.ContentType = GetContentType(imgFile.FileName, out fileExt);
            }

            // The type picks the folder. Types 1, 2, 3, 5 and 6 put the company id in the path.
            // Any other value, including 4, writes to the shared Other folder with no company id.
            switch (type)
            {
                case 1:
                    // The 17-digit timestamp (year down to milliseconds) makes up the whole file
                    // name, so the uploaded file's own name is not kept.
                    filepath = "FileSys/GoodsIMG/" + compId.ToString() + "/" + System.DateTime.Now.ToString("yyyyMMddHHmmssfff") + "." + fileExt;
                    break;
                case 2:
                    filepath = "FileSys/MemPhoto/" + compId.ToString() + "/" + System.DateTime.Now.ToString("yyyyMMddHHmmssfff") + "." + fileExt;
                    break;
                case 3:
                    filepath = "FileSys/Other/" + compId.ToString() + "/" + System.DateTime.Now.ToString("yyyyMMddHHmmssfff") + "." + fileExt;
                    break;
                case 5:
                    filepath = "mp/images/" + compId.ToString() + "/" + System.DateTime.Now.ToString("yyyyMMddHHmmssfff") + "." + fileExt;//微喵专用
                    break;
                case 6:
                    filepath = "SelfRechargeQrCode/" + compId.ToString() + "/" + System.DateTime.Now.ToString("yyyyMMddHHmmssfff") + "." + fileExt;
                    break;
                default:
                    filepath = "FileSys/Other/" + System.DateTime.Now.ToString("yyyyMMddHHmmssfff") + "." + fileExt;
                    break;
            }
            // The posted file's stream is read from its current position. Nothing here rewinds it.
            client.PutObject(bucketName, filepath, imgFile.InputStream, objectMeta);
            // Only the bucket-wide ACL is checked; a per-object ACL is not looked at.
            AccessControlList acl = client.GetBucketAcl(bucketName);

            string url = string.Empty;
            if (acl.ACL == CannedAccessControlList.Private)
            {
                // In a private bucket the returned link works only for five minutes after now, so
                // callers that store it will later hold an expired URL.
                var uri = client.GeneratePresignedUri(bucketName, filepath, DateTime.Now.AddMinutes(5));
                url = uri.AbsoluteUri;
            }
            else
            {
                // A bucket that is not private gives back a relative path. The caller has to
                // prefix it with the bucket's public host.
                url = "/" + filepath;
            }
            return url;
        }

        /// <summary>
        ///  2、微商城上传会员图像文件到OSS指定目录里
        /// </summary>
        /// <param name="type">1：商品；2：会员；3：其它；5：微喵</param>
        /// <param name="compId">公司id</param>
        /// <param name="fileName">文件名</param>
        /// <param name="imgBase64">以base64编码的图像数据</param>
        /// <returns>获取上传后路径--共享读</returns>
        public string GetFolderUrl(int type, int compId, string fileName, string imgBase64)
        {
            string filepath = string.Empty;
            var accessKeyId = Configs.AppSettingsValue("AccessKeyID", "");
            var accessKeySecret = Configs.AppSettingsValue("AccessKeySecret", "");
            var bucketName = Configs.AppSettingsValue("Bucket", "");
            var ossEndPoint = Configs.AppSettingsValue("EndPoint", "");
            var fileExt = string.Empty;
            var client = new OssClient(ossEndPoint, accessKeyId, accessKeySecret);
            ObjectMetadata objectMeta = new ObjectMetadata();

            // The extension and content type come only from the given file name, whatever the
            // decoded bytes actually are.
            objectMeta.ContentType = GetContentType(fileName, out fileExt);

            // The key rules are the same as in the HttpPostedFileBase overload: same type numbers,
            // same folders, same timestamp naming.
            switch (type)
            {
                case 1:
                    filepath = "FileSys/GoodsIMG/" + compId.ToString() + "/" + System.DateTime.Now.ToString("yyyyMMddHHmmssfff") + "." + fileExt;
                    break;
                case 2:
                    filepath = "FileSys/MemPhoto/" + compId.ToString() + "/" + System.DateTime.Now.ToString("yyyyMMddHHmmssfff") + "." + fileExt;
                    break;
                case 3:
                    filepath = "FileSys/Other/" + compId.ToString() + "/" + System.DateTime.Now.ToString("yyyyMMddHHmmssfff") + "." + fileExt;
                    break;
                case 5:
                    filepath = "mp/images/" + compId.ToString() + "/" + System.DateTime.Now.ToString("yyyyMMddHHmmssfff") + "." + fileExt;//微喵专用
                    break;
                case 6:
                    filepath = "SelfRechargeQrCode/" + compId.ToString() + "/" + System.DateTime.Now.ToString("yyyyMMddHHmmssfff") + "." + fileExt;
                    break;
                default:
                    filepath = "FileSys/Other/" + System.DateTime.Now.ToString("yyyyMMddHHmmssfff") + "." + fileExt;
                    break;
            }

            // The string must be plain base64. A data-URI header or invalid characters make
            // Convert.FromBase64String throw a FormatException before anything is uploaded.
            byte[] bytes = Convert.FromBase64String(imgBase64);

            MemoryStream memStream = new MemoryStream(bytes);
            client.PutObject(bucketName, filepath, memStream, objectMeta);
            AccessControlList acl = client.GetBucketAcl(bucketName);
            string url = string.Empty;
            if (acl.ACL == CannedAccessControlList.Private)
            {
                var uri = client.GeneratePresignedUri(bucketName, filepath, DateTime.Now.AddMinutes(5));
                url = uri.AbsoluteUri;
            }
            else
            {
                url = "/" + filepath;
            }
            return url;
        }

        /// <summary>
        /// 3、上传图片并得到相对路径
        /// </summary>
        /// <param name="compId"></param>
        /// <param name="path">本地文件保存的位置 如：d:\\test\abc.jpg</param>
        /// <returns></returns>
        public string GetReportExcelUrl(int compId, string path)
        {
            string filepath = string.Empty;
            var accessKeyId = Configs.AppSettingsValue("AccessKeyID", "");
            var accessKeySecret = Configs.AppSettingsValue("AccessKeySecret", "");
            var bucketName = Configs.AppSettingsValue("Bucket", "");
            var ossEndPoint = Configs.AppSettingsValue("EndPoint", "");
            var fileExt = string.Empty;
            var client = new OssClient(ossEndPoint, accessKeyId, accessKeySecret);
            ObjectMetadata objectMeta = new ObjectMetadata();

            // The extension for the key comes from the local path. Since "." splits the whole
            // path, a dot in a folder name followed by an extensionless file name would give a
            // part of the folder path as the extension.
            objectMeta.ContentType = GetContentType(path, out fileExt);
            filepath = "FileSys/ReportExcel/" + compId.ToString() + "/" + System.DateTime.Now.ToString("yyyyMMddHHmmssfff") + "." + fileExt;
            // This overload uploads from the local file path and does not take objectMeta.
            client.PutObject(bucketName, filepath, path);
            // The local file is removed only after PutObject returns. If the upload throws, this
            // line is not reached and the file stays on disk.
            File.Delete(path);
            AccessControlList acl = client.GetBucketAcl(bucketName);
            string url = string.Empty;
            if (acl.ACL == CannedAccessControlList.Private)
            {
                var uri = client.GeneratePresignedUri(bucketName, filepath, DateTime.Now.AddMinutes(5));
                url = uri.AbsoluteUri;
            }
            else
            {
                url = "/" + filepath;
            }
            return url;
        }

        /// <summary>
        /// 3、上传图片并得到相对路径
        /// </summary>
        /// <param name="compId"></param>
        /// <param name="filename"></param>
        /// <param name="fileContents"></param>
        /// <returns></returns>
        public string GetReportExcelUrl(int compId, string filename, byte[] fileContents)
        {
            string filepath = string.Empty;
            var accessKeyId = Configs.AppSettingsValue("AccessKeyID", "");
            var accessKeySecret = Configs.AppSettingsValue("AccessKeySecret", "");
            var bucketName = Configs.AppSettingsValue("Bucket", "");
            var ossEndPoint = Configs.AppSettingsValue("EndPoint", "");
            var fileExt = string.Empty;
            var client = new OssClient(ossEndPoint, accessKeyId, accessKeySecret);
            ObjectMetadata objectMeta = new ObjectMetadata();

            objectMeta.ContentType = GetContentType(filename, out fileExt);
            // The caller's file name is used as-is in the key. Uploading the same name twice for
            // one company writes to the same key, and OSS overwrites the earlier object.
            filepath = "FileSys/ReportExcel/" + compId.ToString() + "/" + filename;
            // The stream is created fresh at position 0, so the whole byte array is uploaded.
            MemoryStream memStream = new MemoryStream(fileContents);
            client.PutObject(bucketName, filepath, memStream, objectMeta);
            AccessControlList acl = client.GetBucketAcl(bucketName);
            string url = string.Empty;
            if (acl.ACL == CannedAccessControlList.Private)
            {
                var uri = client.GeneratePresignedUri(bucketName, filepath, DateTime.Now.AddMinutes(5));
                url = uri.AbsoluteUri;
            }
            else
            {
                url = "/" + filepath;
            }
            return url;
        }

        /// <summary>
        /// 自定义  
        /// </summary>
        /// <param name="compId"></param>
        /// <param name="filename"></param>
        /// <param name="fileContents"></param>
        /// <returns></returns>
        public string GetOtherUrl(int compId, string filename, byte[] fileContents)
        {
            string filepath = string.Empty;
            var accessKeyId = Configs.AppSettingsValue("AccessKeyID", "");
            var accessKeySecret = Configs.AppSettingsValue("AccessKeySecret", "");
            var bucketName = Configs.AppSettingsValue("Bucket", "");
            var ossEndPoint = Configs.AppSettingsValue("EndPoint", "");
            var fileExt = string.Empty;
            var client = new OssClient(ossEndPoint, accessKeyId, accessKeySecret);
            ObjectMetadata objectMeta = new ObjectMetadata();

            objectMeta.ContentType = GetContentType(filename, out fileExt);
            // Same flow as the byte-array GetReportExcelUrl, but under the Other folder for the
            // company.
            filepath = "FileSys/Other/" + compId.ToString() + "/" + filename;
            MemoryStream memStream = new MemoryStream(fileContents);
            client.PutObject(bucketName, filepath, memStream, objectMeta);
            AccessControlList acl = client.GetBucketAcl(bucketName);
            string url = string.Empty;
            if (acl.ACL == CannedAccessControlList.Private)
            {
                var uri = client.GeneratePresignedUri(bucketName, filepath, DateTime.Now.AddMinutes(5));
                url = uri.AbsoluteUri;
            }
            else
            {
                url = "/" + filepath;
            }
            return url;
        }


        /// <summary>
        /// 3、上传图片
        /// </summary>
        /// <param name="compId"></param>
        /// <param name="filename"></param>
        /// <param name="imgFile">类型</param>
        /// <returns></returns>
        public string GetReportExcelUrl(int compId, string filename, System.Web.HttpFileCollection imgFile)
        {
            string filepath = string.Empty;
            var accessKeyId = Configs.AppSettingsValue("AccessKeyID", "");
            var accessKeySecret = Configs.AppSettingsValue("AccessKeySecret", "");
            var bucketName = Configs.AppSettingsValue("Bucket", "");
            var ossEndPoint = Configs.AppSettingsValue("EndPoint", "");
            var fileExt = string.Empty;
            var client = new OssClient(ossEndPoint, accessKeyId, accessKeySecret);
            ObjectMetadata objectMeta = new ObjectMetadata();

            // The extension and content type come from the filename argument, not from the posted
            // file's own name.
            objectMeta.ContentType = GetContentType(filename, out fileExt);
            filepath = "FileSys/ReportExcel/" + compId.ToString() + "/" + filename;
            // Only the first posted file is uploaded; any other files in the collection are
            // ignored. An empty collection makes this index throw.
            Stream stream = imgFile[0].InputStream;
            client.PutObject(bucketName, filepath, stream, objectMeta);
            AccessControlList acl = client.GetBucketAcl(bucketName);
            string url = string.Empty;
            if (acl.ACL == CannedAccessControlList.Private)
            {
                var uri = client.GeneratePresignedUri(bucketName, filepath, DateTime.Now.AddMinutes(5));
                url = uri.AbsoluteUri;
            }
            else
            {
                url = "/" + filepath;
            }
            return url;
        }

        /// <summary>
        /// 二维码上传
        /// </summary>
        /// <param name="compId"></param>
        /// <param name="filename"></param>
        /// <param name="fileContents"></param>
        /// <returns></returns>
        public string GetRestaurantQRCodeUrl(int compId, string filename, byte[] fileContents)
        {
            string filepath = string.Empty;
            var accessKeyId = Configs.AppSettingsValue("AccessKeyID", "");
            var accessKeySecret = Configs.AppSettingsValue("AccessKeySecret", "");
            var bucketName = Configs.AppSettingsValue("Bucket", "");
            var ossEndPoint = Configs.AppSettingsValue("EndPoint", "");
            var fileExt = string.Empty;
            var client = new OssClient(ossEndPoint, accessKeyId, accessKeySecret);
            ObjectMetadata objectMeta = new ObjectMetadata();

            objectMeta.ContentType = GetContentType(filename, out fileExt);
            // Keyed by the caller's file name under the company's RestaurantQRCode folder, so
            // re-uploading a code with the same name replaces the earlier one.
            filepath = "FileSys/RestaurantQRCode/" + compId.ToString() + "/" + filename;
            MemoryStream memStream = new MemoryStream(fileContents);
            client.PutObject(bucketName, filepath, memStream, objectMeta);
            AccessControlList acl = client.GetBucketAcl(bucketName);
            string url = string.Empty;
            if (acl.ACL == CannedAccessControlList.Private)
            {
                var uri = client.GeneratePresignedUri(bucketName, filepath, DateTime.Now.AddMinutes(5));
                url = uri.AbsoluteUri;
            }
            else
            {
                url = "/" + filepath;
            }
            return url;
        }

        /// <summary>
        /// 3、上传图片并得到相对路径
        /// </summary>
        /// <param name="compId"></param>
        /// <param name="path">本地文件保存的位置 如：d:\\test\abc.jpg</param>
        /// <param name="ms">目标文件流</param>
        /// <returns></returns>
        public string GetImportExcelUrl(int compId, string path, MemoryStream ms)
        {
            var accessKeyId = Configs.AppSettingsValue("AccessKeyID", "");
            var accessKeySecret = Configs.AppSettingsValue("AccessKeySecret", "");
            var bucketName = Configs.AppSettingsValue("Bucket", "");
            var ossEndPoint = Configs.AppSettingsValue("EndPoint", "");
            var fileExt = string.Empty;
            var client = new OssClient(ossEndPoint, accessKeyId, accessKeySecret);
            ObjectMetadata objectMeta = new ObjectMetadata();

            objectMeta.ContentType = GetContentType(path, out fileExt);
            // The key puts the company id before the subfolders and ends in a fixed file-name
            // suffix after the timestamp. This is the only key shape in this class that
            // GetFolderSize's prefix covers.
            var filepath = "FileSys/" + compId.ToString() + "/MemCard/Excel/" + System.DateTime.Now.ToString("yyyyMMddHHmmssfff") + "数据批量导入模版" + "." + fileExt;
            // The stream is rewound first because a caller that has just written into it leaves
            // its position at the end, and the upload would then send nothing.
            ms.Seek(0, SeekOrigin.Begin);
            client.PutObject(bucketName, filepath, ms, objectMeta);
            // Unlike the other uploads, this returns the bare key with no leading slash and no
            // presigned URL, whatever the bucket ACL is.
            return filepath;
        }

        /// <summary>
        /// 微商城模板保存
        /// </summary>
        /// <param name="compcode">公司编号</param>
        /// <param name="filename">文件名称</param>
        /// <param name="fileContents">加密后的模板文本</param>
        /// <returns></returns>
        public bool GetMpTemplateUrl(string compcode, string filename, string fileContents)
        {
            var accessKeyId = Configs.AppSettingsValue("AccessKeyID", "");
            var accessKeySecret = Configs.AppSettingsValue("AccessKeySecret", "");
            var bucketName = Configs.AppSettingsValue("Bucket", "");
            var ossEndPoint = Configs.AppSettingsValue("EndPoint", "");
            try
            {
                string filepath = string.Empty;
                var fileExt = string.Empty;
                // The client is built inside the try, so a failure anywhere from building the
                // client to the upload is reported as false rather than thrown.
                var client = new OssClient(ossEndPoint, accessKeyId, accessKeySecret);
                ObjectMetadata objectMeta = new ObjectMetadata();

                objectMeta.ContentType = GetContentType(filename, out fileExt);
                // The company code is lowercased, so codes that differ only in case share one
                // folder. A null code throws inside the try, so the method returns false.
                filepath = "templates/" + compcode.ToLower() + "/" + filename;
                // The text is stored as UTF-8 bytes.
                MemoryStream memStream = new MemoryStream(Encoding.UTF8.GetBytes(fileContents));
                client.PutObject(bucketName, filepath, memStream, objectMeta);
                return true;
            }
            catch
            {
                // Every exception ends up here, so the caller learns only that the save failed,
                // not why.
                return false;
            }
        }

        /// <summary>
        /// 获取OSS文件夹下的文件
        /// </summary>
        /// <param name="prefix">文件夹名称</param>
        /// <returns></returns>
        public List<string> GetFolderOSS(string prefix)
        {
            var accessKeyId = Configs.AppSettingsValue("AccessKeyID", "");
            var accessKeySecret = Configs.AppSettingsValue("AccessKeySecret", "");
            var bucketName = Configs.AppSettingsValue("Bucket", "");
            var ossEndPoint = Configs.AppSettingsValue("EndPoint", "");
            var client = new OssClient(ossEndPoint, accessKeyId, accessKeySecret);


            // Filled page by page. If a later page fails, the keys already gathered are still
            // returned.
            List<string> result = new List<string>();
            try
            {
                ObjectListing ret = null;
                string marker = string.Empty;
                do
                {
                    var listObjectsRequest = new ListObjectsRequest(bucketName);
                    listObjectsRequest.Marker = marker;
                    // The prefix is matched as a raw string, so "a/b" also matches keys under
                    // "a/bc/". Callers needing one folder exactly should end the prefix with "/".
                    listObjectsRequest.Prefix = prefix;//文件夹路径
                    ret = client.ListObjects(listObjectsRequest);
                    foreach (var item in ret.ObjectSummaries)
                    {
                        //过滤掉路径
                        if (!item.Key.Equals(prefix + "/"))
                        {
                            result.Add(item.Key);
                        }
                    }
                    // NextMarker carries the listing forward until OSS stops reporting a truncated
                    // page.
                    marker = ret.NextMarker;
                } while (ret.IsTruncated);
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        ///  返回文件content type
        /// </summary>
        /// <param name="fileName">
        /// 本地文件（包含路径）
        /// </param>
        /// <param name="fileExt"></param>
        /// <returns></returns>
        private static string GetContentType(string fileName, out string fileExt)
        {
            // The out value stays empty for a name with no dot. The callers then build keys that
            // end in a bare ".".
            fileExt = string.Empty;
            var fileArray = fileName.Split('.');
            var contentType = string.Empty;
            if (fileArray.Length >= 2)
            {
                // The last part after splitting on every dot is the extension: "report.2024.xlsx"
                // gives "xlsx", while "a.PNG" gives "PNG".
                fileExt = fileArray[fileArray.Length - 1];
                // The match is case-sensitive and has no "jpeg" case. An uppercase or unlisted
                // extension returns an empty content type, and the extension is still passed back
                // for the key.
                switch (fileArray[fileArray.Length - 1])
                {
                    case "gif": contentType = "image/gif"; break;
                    case "png": contentType = "image/png"; break;
                    case "jpg": contentType = "image/jpg"; break;
                    case "rar": contentType = "application/octet-stream"; break;
                    case "zip": contentType = "application/zip"; break;
                    case "xls": contentType = "application/vnd.ms-excel"; break;
                    case "xlsx": contentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet"; break;
                    case "json": contentType = "application/json"; break;
                }
            }

            return contentType;
        }
    }
}
