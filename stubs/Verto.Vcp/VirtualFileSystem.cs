// Stand-in for Verto.Vcp's virtual files: embedded files read by path.
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Options;

namespace Verto.Vcp.VirtualFileSystem;

public class VcpVirtualFileSystemOptions
{
    public VirtualFileSetList FileSets { get; } = [];
}

public class VirtualFileSetList : List<IFileProvider>
{
    public void AddEmbedded<T>() => Add(new EmbeddedFileProvider(typeof(T).Assembly, string.Empty));
}

public class VirtualFileReader(IOptions<VcpVirtualFileSystemOptions> options)
{
    public string Read(string path)
    {
        using var reader = new StreamReader(options.Value.FileSets.Select(p => p.GetFileInfo(path)).First(f => f.Exists).CreateReadStream());
        return reader.ReadToEnd();
    }
}
