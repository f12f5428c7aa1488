/*
 * Registers the SendEmail text template under its constant name, with a localized display name and
 * English as the default culture. Its content is read from the module's embedded virtual file
 * path.
 */
using Verto.Vcp.Localization;
using Verto.Vcp.TextTemplating;
using EvreVex.Vcp.Webhooks.Emailing.Localization;

namespace EvreVex.Vcp.Webhooks.Emailing.Templates;

public class VcpWebhooksEmailingTemplateDefinitionProvider : TemplateDefinitionProvider
{
    public override void Define(ITemplateDefinitionContext context)
    {
        // The virtual path only resolves because the module adds its embedded files to the virtual
        // file system.
        context.Add(
            new TemplateDefinition(
                name: VcpWebhooksEmailingTemplates.SendEmail,
                displayName: LocalizableString.Create<VcpWebhooksEmailingResource>(
                    "TextTemplate:WebhooksEmailingResource.SendEmail"
                ),
                defaultCultureName: "en"
            ).WithVirtualFilePath(
                "/EvreVex/Vcp/Webhooks/Emailing/Templates/SendEmail"
            )
        );
    }
}
