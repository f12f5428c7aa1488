namespace EvreVex.Vcp.Webhooks.Emailing;

public class FailedWebhookEmailerOptions
{
    /// <summary>
    /// Gets or sets whether to include error details including stack trace in the email template.
    /// </summary>
    public bool IncludeErrorDetails { get; set; }

    /// <summary>
    /// Gets or sets whether to send stack trace in the email template.
    /// </summary>
    public bool SendStackTrace { get; set; }

    public string DefaultTitle { get; set; }

    public string DefaultContentHeader { get; set; }

    public string DefaultContentFooter { get; set; }

    /// <summary>
    /// Used only when neither an alert email nor a user email is found.
    /// </summary>
    public string DefaultReceiveEmail { get; set; }

    /// <summary>
    /// Gets or sets when to send failure notifications. Defaults to <see cref="WebhookFailureTrigger.LastFailure"/>.
    /// </summary>
    public WebhookFailureTrigger Trigger { get; set; } = WebhookFailureTrigger.LastFailure;
}
