using System.IO;

/// <summary>
/// Paths are full paths. The file type says what a file holds; every type is kept as a plain
/// file.
/// </summary>
public static class FileSystem
{
    public enum FileType
    {
        SaveData,
        FileCacheHighImportance
    }

    public class FileProvider
    {
        public bool Exists(string path, FileType type)
        {
            return File.Exists(path);
        }

        public string ReadAllText(string path, FileType type)
        {
            return File.ReadAllText(path);
        }

        public void WriteAllText(string path, FileType type, string contents)
        {
            File.WriteAllText(path, contents);
        }

        public void WriteAllBytes(string path, FileType type, byte[] bytes)
        {
            File.WriteAllBytes(path, bytes);
        }

        public void Delete(string path, FileType type)
        {
            File.Delete(path);
        }
    }

    public static readonly FileProvider Provider = new FileProvider();
}
