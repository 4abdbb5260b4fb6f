/*
 * Holds an attachment's Name, Path and Url, listed in MotorErrorReq.attachments.
 */
namespace CommonSerivces
{
    public class AttachmentInfo
    {
        public string Name { get; set; }
        public string Path { get; set; }
        public string Url { get; set; }
    }
}
