// Stand-in for Verto.Vcp localization: texts from <path>/<culture>.json.
using System.Text.Json;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Options;
using Verto.Vcp.VirtualFileSystem;

namespace Verto.Vcp.Localization;

public class LocalizationResourceNameAttribute(string name) : Attribute
{
    public string Name { get; } = name;
}

public record LocalizableString(Type ResourceType, string Name)
{
    public static LocalizableString Create<TResource>(string name) => new(typeof(TResource), name);
}

public class VcpLocalizationOptions
{
    public LocalizationResourceDictionary Resources { get; } = [];
}

public class LocalizationResourceDictionary : Dictionary<Type, LocalizationResource>
{
    public LocalizationResource Add<TResource>(string defaultCultureName) => this[typeof(TResource)] = new(defaultCultureName);
}

public class LocalizationResource(string defaultCultureName)
{
    public string JsonPath { get; private set; }

    public LocalizationResource AddVirtualJson(string virtualPath)
    {
        JsonPath = $"{virtualPath}/{defaultCultureName}.json";
        return this;
    }
}

public class JsonStringLocalizer<TResource>(IOptions<VcpLocalizationOptions> options, VirtualFileReader files) : IStringLocalizer<TResource>
{
    private readonly Dictionary<string, string> texts =
        JsonSerializer.Deserialize<Dictionary<string, string>>(files.Read(options.Value.Resources[typeof(TResource)].JsonPath));

    public LocalizedString this[string name] => this[name, []];

    public LocalizedString this[string name, params object[] arguments] => texts.TryGetValue(name, out var text)
        ? new(name, string.Format(text, arguments))
        : new(name, name, resourceNotFound: true);

    public IEnumerable<LocalizedString> GetAllStrings(bool includeParentCultures) => texts.Select(t => new LocalizedString(t.Key, t.Value));
}
