/*
 * Marker type naming the localization resource behind the emailer's strings.
 */
using Verto.Vcp.Localization;

namespace EvreVex.Vcp.Webhooks.Emailing.Localization;

[LocalizationResourceName("VcpWebhooksEmailing")]
public class VcpWebhooksEmailingResource
{
}
