/*
 * Carries the details of one failed webhook delivery to its subscribers: whom to alert, the tenant
 * and user, what was sent and to where, which attempt this was, and the error. Every property is
 * settable, so a host can fill it from configuration or code. LogLevel starts at Error.
 */
using System;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;

namespace EvreVex.Vcp.Webhooks;

public class FailedWebhookNotificationContext
{
    public Guid? TenantId { get; set; }

    public Guid? UserId { get; set; }

    public string AlertEmail { get; set; }

    public string WebhookName { get; set; }

    public string WebhookUri { get; set; }

    public string Data { get; set; }

    public Guid WebhookSendAttemptId { get; set; }

    public Guid WebhookEventId { get; set; }

    public IDictionary<string, string> Headers { get; set; }

    public int AttemptNumber { get; set; }

    public bool LastAttempt { get; set; }

    public DateTime LastExecutionTime { get; set; }

    public Exception Exception { get; set; }

    public LogLevel LogLevel { get; set; } = LogLevel.Error;
}
