/*
 * Selects whether failure emails go out never, on last failure, or on every failure.
 */
namespace EvreVex.Vcp.Webhooks.Emailing;

public enum WebhookFailureTrigger
{
    None = 0,
    LastFailure = 1,
    EveryFailure = 2
}
