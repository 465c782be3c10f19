/*
 * Two file records: FArchivos holds a file's name, URL and time mark, and UploadResult reports the
 * outcome of one upload.
 */
namespace convoview.Auxiliar
{
    public class FArchivos
    {
        public string FileName { get; set; }
        public string FileURL { get; set; }
        public string MarcTemp { get; set; }
    }

    public class UploadResult
    {
        public string FileName { get; set; }
        public int ErrorCode { get; set; }
        public bool Uploaded { get; set; }
    }
}
