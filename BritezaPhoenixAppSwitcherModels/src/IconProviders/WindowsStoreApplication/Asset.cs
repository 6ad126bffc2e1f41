/*
 * Holds one logo file found for a Store app: its file name without extension, full path and parsed
 * size.
 */
namespace Briteza.Phoenix.AppSwitcher.Models.IconProviders.WindowsStoreApplication
{
    internal class Asset
    {
        public Asset(string name, string path, int size)
        {
            Name = name;
            Path = path;
            Size = size;
        }

        public string Name { get; }
        public string Path { get; }
        public int Size { get; }
    }
}
