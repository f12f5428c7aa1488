/*
 * Wires webhook-failure emailing into the application. The emailer is registered as the
 * FailedWebhookSubscriber implementation, the template definition provider is added, and
 * FailedWebhookEmailerOptions is bound from configuration. The module also embeds its files so the
 * template path and localization JSON can be found.
 */
using Microsoft.Extensions.DependencyInjection;
using Verto.Vcp.Emailing;
using Verto.Vcp.Localization;
using Verto.Vcp.Modularity;
using Verto.Vcp.TextTemplating;
using Verto.Vcp.Users;
using Verto.Vcp.VirtualFileSystem;
using EvreVex.Vcp.Webhooks.Emailing.Localization;

namespace EvreVex.Vcp.Webhooks.Emailing;

[DependsOn(
    typeof(VcpWebhooksModule),
    typeof(VcpEmailingModule),
    typeof(VcpUsersAbstractionModule)
)]
public class VcpWebhooksEmailingModule : VcpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        // Transient registration means each resolution builds a new emailer, which reads the
        // options snapshot at that point.
        context.Services.AddTransient<FailedWebhookSubscriber, FailedWebhookEmailer>();
        context.Services.AddSingleton<TemplateDefinitionProvider, Templates.VcpWebhooksEmailingTemplateDefinitionProvider>();

        var configuration = context.Services.GetConfiguration();

        // Keys under this section map onto option properties, for example
        // Webhooks:Emailing:Trigger set to EveryFailure.
        Configure<FailedWebhookEmailerOptions>(configuration.GetSection("Webhooks:Emailing"));

        Configure<VcpVirtualFileSystemOptions>(options =>
        {
            // These embedded files back the template and localization virtual paths.
            options.FileSets.AddEmbedded<VcpWebhooksEmailingModule>();
        });

        Configure<VcpLocalizationOptions>(options =>
        {
            options.Resources
                .Add<VcpWebhooksEmailingResource>("en")
                .AddVirtualJson("/EvreVex/Vcp/Webhooks/Emailing/Localization/Resources");
        });
    }
}
