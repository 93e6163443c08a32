// Stands in for LordeVan.Utilities.General.AmazonS3Utility of the maker's utility library (not published), which
// stored files in Amazon S3. This replacement keeps the objects in a local folder instead, one sub-folder per
// bucket: the folder is the "AmazonS3Folder" app setting (a relative folder is taken from the application's base
// directory). Keys and region are required as by S3, but not checked against anything.
using System;
using System.Configuration;
using System.IO;

namespace LordeVan.Utilities.General
{
    public class AmazonS3Utility : IDisposable
    {
        private const string FOLDER_SETTING = "AmazonS3Folder";

        private string accessKey;
        private string secretKey;
        private string regionEndpoint;

        public void initialize(string accessKey, string secretKey, string regionEndpoint)
        {
            this.accessKey = accessKey;
            this.secretKey = secretKey;
            this.regionEndpoint = regionEndpoint;
        }

        /// <summary>The stored object's bytes.</summary>
        /// <exception cref="FileNotFoundException">the bucket holds no such object</exception>
        public byte[] DownloadData(string filePath, string bucketName)
        {
            return File.ReadAllBytes(ObjectPath(filePath, bucketName));
        }

        /// <summary>Deletes the object (a missing object counts as deleted, as in S3).</summary>
        public bool DeleteData(string filePath, string bucketName)
        {
            string path = ObjectPath(filePath, bucketName);
            if (File.Exists(path)) File.Delete(path);
            return true;
        }

        /// <summary>Stores the bytes under filePath in the bucket.</summary>
        public bool UploadData(ref byte[] data, string filePath, string bucketName, string contentType)
        {
            if (data == null) return false;
            string path = ObjectPath(filePath, bucketName);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, data);
            return true;
        }

        public void Dispose()
        {
        }

        private string ObjectPath(string filePath, string bucketName)
        {
            if (string.IsNullOrEmpty(accessKey) || string.IsNullOrEmpty(secretKey) || string.IsNullOrEmpty(regionEndpoint))
                throw new InvalidOperationException("The S3 access key, secret key and region must be given first (initialize).");
            if (string.IsNullOrWhiteSpace(bucketName) || string.IsNullOrWhiteSpace(filePath))
                throw new ArgumentException("A bucket and a file path are needed.");
            string folder = ConfigurationManager.AppSettings[FOLDER_SETTING];
            if (string.IsNullOrWhiteSpace(folder))
                throw new ConfigurationErrorsException(string.Format("The app setting '{0}' is not set.", FOLDER_SETTING));

            string bucket = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, folder, bucketName));
            string path = Path.GetFullPath(Path.Combine(bucket, filePath.TrimStart('/', '\\')));
            if (!path.StartsWith(bucket + Path.DirectorySeparatorChar, StringComparison.Ordinal))
                throw new ArgumentException(string.Format("The file path '{0}' leaves the bucket.", filePath));
            return path;
        }
    }
}
