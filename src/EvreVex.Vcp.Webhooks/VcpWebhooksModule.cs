/*
 * Module that adds no services or configuration of its own.
 */
using Verto.Vcp.Modularity;

namespace EvreVex.Vcp.Webhooks;

public class VcpWebhooksModule : VcpModule
{
}
