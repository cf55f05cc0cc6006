/*
 * Upload root settings; the services join Folders and RootPath to form the base directory.
 */
namespace PelnoVex.FileRelated.Configs
{
    public class FileUploadConfig
    {
        public string Folders { get; set; } 
        public string RootPath { get; set; }
    }
}
