// Stand-in for Verto.Vcp text templating, rendered by Scriban.
using Scriban;
using Verto.Vcp.Localization;
using Verto.Vcp.VirtualFileSystem;

namespace Verto.Vcp.TextTemplating;

public interface ITemplateRenderer
{
    Task<string> RenderAsync(string templateName, object model = null);
}

public abstract class TemplateDefinitionProvider
{
    public abstract void Define(ITemplateDefinitionContext context);
}

public interface ITemplateDefinitionContext
{
    void Add(TemplateDefinition definition);
}

public class TemplateDefinitionContext : List<TemplateDefinition>, ITemplateDefinitionContext;

public class TemplateDefinition(string name, LocalizableString displayName, string defaultCultureName)
{
    public string Name { get; } = name;

    public LocalizableString DisplayName { get; } = displayName;

    public string FilePath { get; private set; }

    public TemplateDefinition WithVirtualFilePath(string virtualPath)
    {
        FilePath = $"{virtualPath}/{defaultCultureName}.tpl";
        return this;
    }
}

public class TemplateRenderer(IEnumerable<TemplateDefinitionProvider> providers, VirtualFileReader files) : ITemplateRenderer
{
    public Task<string> RenderAsync(string templateName, object model = null)
    {
        var context = new TemplateDefinitionContext();
        foreach (var provider in providers) provider.Define(context);
        var definition = context.First(d => d.Name == templateName);
        return Task.FromResult(Template.Parse(files.Read(definition.FilePath)).Render(new { model }));
    }
}
