// STAND-IN, not the cloud storage SDK: an object store client with the one call the program makes.
// PutObject copies the file into a local folder, <LocalApplicationData>/oss/<bucket>/<key>, or the
// folder named by the environment variable OSS_STANDIN_ROOT.
using System;
using System.IO;

namespace Aliyun.OSS
{
    public class OssClient
    {
        readonly string root;

        public OssClient(string endpoint, string accessKeyId, string accessKeySecret)
        {
            root = Environment.GetEnvironmentVariable("OSS_STANDIN_ROOT")
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "oss");
        }

        public void PutObject(string bucketName, string key, string fileToUpload)
        {
            var target = Path.Combine(root, bucketName, key);
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(fileToUpload, target, true);
        }
    }
}
