// Stand-in for Verto.Vcp modules and the host's start-up.
using System.Reflection;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Verto.Vcp.Emailing;
using Verto.Vcp.Localization;
using Verto.Vcp.MultiTenancy;
using Verto.Vcp.TextTemplating;
using Verto.Vcp.Users;
using Verto.Vcp.VirtualFileSystem;

namespace Verto.Vcp.Modularity;

public abstract class VcpModule
{
    internal IServiceCollection Services;

    public virtual void ConfigureServices(ServiceConfigurationContext context) { }

    protected void Configure<TOptions>(Action<TOptions> configure) where TOptions : class => Services.Configure(configure);

    protected void Configure<TOptions>(IConfiguration configuration) where TOptions : class => Services.Configure<TOptions>(configuration);
}

public record ServiceConfigurationContext(IServiceCollection Services);

public class DependsOnAttribute(params Type[] dependedTypes) : Attribute
{
    public Type[] DependedTypes { get; } = dependedTypes;
}

public static class VcpApplication
{
    public static IServiceCollection AddApplication<TStartupModule>(this IServiceCollection services, IConfiguration configuration)
        where TStartupModule : VcpModule
    {
        services.AddSingleton(configuration).AddLogging()
            .AddSingleton<ICurrentTenant, CurrentTenant>()
            .AddSingleton<VirtualFileReader>()
            .AddSingleton(typeof(IStringLocalizer<>), typeof(JsonStringLocalizer<>))
            .AddSingleton<ITemplateRenderer, TemplateRenderer>()
            .AddSingleton<IEmailSender, InMemoryEmailSender>()
            .AddSingleton<IExternalUserLookupServiceProvider, InMemoryUserStore>();
        var context = new ServiceConfigurationContext(services);
        foreach (var moduleType in Sort(typeof(TStartupModule), []))
        {
            var module = (VcpModule)Activator.CreateInstance(moduleType);
            module.Services = services;
            module.ConfigureServices(context);
        }
        return services;
    }

    public static IConfiguration GetConfiguration(this IServiceCollection services) =>
        (IConfiguration)services.Last(d => d.ServiceType == typeof(IConfiguration)).ImplementationInstance;

    private static List<Type> Sort(Type moduleType, List<Type> sorted)
    {
        foreach (var depended in moduleType.GetCustomAttribute<DependsOnAttribute>()?.DependedTypes ?? []) Sort(depended, sorted);
        if (!sorted.Contains(moduleType)) sorted.Add(moduleType);
        return sorted;
    }
}
