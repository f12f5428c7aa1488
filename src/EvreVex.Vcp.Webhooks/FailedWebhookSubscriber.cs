/*
 * Base class for asynchronous handlers of a failed-delivery context.
 */
using System.Threading.Tasks;

namespace EvreVex.Vcp.Webhooks;

public abstract class FailedWebhookSubscriber
{
    public abstract Task HandleAsync(FailedWebhookNotificationContext context);
}
