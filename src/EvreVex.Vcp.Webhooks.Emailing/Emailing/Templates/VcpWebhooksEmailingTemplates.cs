/*
 * Holds the template name shared by the definition provider and renderer.
 */
namespace EvreVex.Vcp.Webhooks.Emailing.Templates;

public class VcpWebhooksEmailingTemplates
{
    public const string SendEmail = "Vcp.ExceptionHandling.SendEmail";
}
