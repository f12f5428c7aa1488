/*
 * Emails a notice about a failed webhook delivery, once the configured trigger allows it.
 * HandleAsync checks the Trigger option and, if it passes, SendErrorNotifierAsync finds a
 * recipient, renders the SendEmail template from the failure context and queues the message. The
 * recipient is taken from the context's alert address, then from a looked-up user's email, then
 * from the configured default. The options are read once, when the object is built, and stay the
 * same for the object's lifetime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Verto.Vcp;
using Verto.Vcp.Emailing;
using Verto.Vcp.MultiTenancy;
using Verto.Vcp.TextTemplating;
using Verto.Vcp.Users;
using EvreVex.Vcp.Webhooks.Emailing.Localization;

namespace EvreVex.Vcp.Webhooks.Emailing;

public class FailedWebhookEmailer : FailedWebhookSubscriber
{
    /// <summary>
    /// Options are resolved through Value here, so changes to configuration after construction do
    /// not reach this instance.
    /// </summary>
    public FailedWebhookEmailer(
        IEmailSender emailSender,
        ITemplateRenderer templateRenderer,
        IServiceScopeFactory serviceScopeFactory,
        IOptions<FailedWebhookEmailerOptions> emailOptions,
        IStringLocalizer<VcpWebhooksEmailingResource> stringLocalizer,
        ILogger<FailedWebhookEmailer> logger)
    {
        EmailSender = emailSender;
        EmailOptions = emailOptions.Value;
        ServiceScopeFactory = serviceScopeFactory;
        StringLocalizer = stringLocalizer;
        TemplateRenderer = templateRenderer;
        Logger = logger;
    }

    private ILogger<FailedWebhookEmailer> Logger { get; }

    protected IEmailSender EmailSender { get; }

    protected IStringLocalizer StringLocalizer { get; }

    protected ITemplateRenderer TemplateRenderer { get; }

    protected FailedWebhookEmailerOptions EmailOptions { get; }

    protected IServiceScopeFactory ServiceScopeFactory { get; }

    /// <summary>
    /// Gates on the Trigger option. With LastFailure and LastAttempt false, only a debug line is
    /// written. With EveryFailure, both checks pass and an email is attempted for every failed
    /// attempt.
    /// </summary>
    public override async Task HandleAsync(FailedWebhookNotificationContext context)
    {
        Check.NotNull(context, nameof(context));

        // A disabled setup is logged at warning level with the exception, so failures still leave
        // a trace when no email goes out.
        if (EmailOptions.Trigger == WebhookFailureTrigger.None)
        {
            Logger.LogWarning(
                "Failed webhook notification is disabled. Webhook: {WebhookName}, Send Attempt ID: {WebhookSendAttemptId}, Event ID: {WebhookEventId}, URI: {WebhookUri}, Exception: {Exception}",
                context.WebhookName,
                context.WebhookSendAttemptId,
                context.WebhookEventId,
                context.WebhookUri,
                context.Exception
            );
            return;
        }

        if (EmailOptions.Trigger == WebhookFailureTrigger.LastFailure && !context.LastAttempt)
        {
            Logger.LogDebug(
                "Failed webhook notification is configured to trigger only on the last failure, but this is not the last attempt. Webhook: {WebhookName}, Send Attempt ID: {WebhookSendAttemptId}, Event ID: {WebhookEventId}, URI: {WebhookUri}, Attempt Number: {AttemptNumber}",
                context.WebhookName,
                context.WebhookSendAttemptId,
                context.WebhookEventId,
                context.WebhookUri,
                context.AttemptNumber
            );
            return;
        }

        await SendErrorNotifierAsync(context);
    }

    /// <summary>
    /// If no recipient address is resolved, or it is blank, nothing is rendered or sent and nothing
    /// is logged.
    /// </summary>
    protected virtual async Task SendErrorNotifierAsync(FailedWebhookNotificationContext context)
    {
        var receiverEmail = await GetReceiverEmailOrDefaultAsync(context);
        if (!receiverEmail.IsNullOrWhiteSpace())
        {
            // The same title is passed to the template and used as the email subject, so both
            // always match.
            var emailTitle = EmailOptions.DefaultTitle ?? L("FailedWebhooksEmailTitle");
            // The dictionary keys are the names the SendEmail template reads. A null Headers value
            // becomes an empty dictionary. The full exception text goes in "stacktrace" every
            // time, and the two option flags are passed alongside it.
            var body = await TemplateRenderer.RenderAsync(
                Templates.VcpWebhooksEmailingTemplates.SendEmail,
                new Dictionary<string, object>
                {
                    {"title", emailTitle},
                    {"header", EmailOptions.DefaultContentHeader ?? L("FailedWebhooksEmailHeader")},
                    {"webhookName", context.WebhookName},
                    {"lastExecutionTime", context.LastExecutionTime.ToString("u")},
                    {"data", context.Data},
                    {"webhookSendAttemptId", context.WebhookSendAttemptId},
                    {"attemptNumber", context.AttemptNumber},
                    {"lastAttempt", context.LastAttempt},
                    {"webhookEventId", context.WebhookEventId},
                    {"webhookUri", context.WebhookUri},
                    {"headers", context.Headers ?? new Dictionary<string, string>()},
                    {"requestHeadersText", FormatRequestHeaders(context.Headers)},
                    {"type", context.Exception.GetType().FullName},
                    {"message", context.Exception.Message},
                    {"loglevel", context.LogLevel.ToString()},
                    {"triggertime", DateTime.Now.ToString("u")},
                    {"includeErrorDetails", EmailOptions.IncludeErrorDetails},
                    {"sendstacktrace", EmailOptions.SendStackTrace},
                    {"stacktrace", context.Exception.ToString()},
                    {"footer", EmailOptions.DefaultContentFooter ?? $"Copyright to EvreVex Ltd. © {DateTime.Now.Year}"}
                });

            // The email is queued rather than sent inline, so a delivery problem does not surface
            // in this call.
            await EmailSender.QueueAsync(receiverEmail, emailTitle, body);

            Logger.LogDebug(
                "Failed webhook notification email queued successfully. Webhook: {WebhookName}, Send Attempt ID: {WebhookSendAttemptId}, Event ID: {WebhookEventId}, URI: {WebhookUri}, Received Users: {ReceivedUsers}",
                context.WebhookName,
                context.WebhookSendAttemptId,
                context.WebhookEventId,
                context.WebhookUri,
                receiverEmail
            );
        }
    }

    /// <summary>
    /// Returns an empty string for null or empty headers. Otherwise it builds one "Key: Value" line
    /// per header, ordered by key ignoring case. For example, {"b":"2","A":"1"} gives "A: 1" then
    /// "b: 2".
    /// </summary>
    private static string FormatRequestHeaders(IDictionary<string, string> headers)
    {
        if (headers == null || headers.Count == 0) return string.Empty;
        return string.Join(Environment.NewLine, headers.OrderBy(kv => kv.Key, StringComparer.OrdinalIgnoreCase).Select(kv => kv.Key + ": " + kv.Value));
    }

    /// <summary>
    /// Resolution order: a non-blank AlertEmail, trimmed; otherwise the email of the user with
    /// UserId, or of the user named "admin" when UserId is absent; otherwise DefaultReceiveEmail,
    /// which may itself be null.
    /// </summary>
    private async Task<string> GetReceiverEmailOrDefaultAsync(FailedWebhookNotificationContext context)
    {
        if (!context.AlertEmail.IsNullOrWhiteSpace())
        {
            return context.AlertEmail.Trim();
        }

        // A fresh scope lets scoped services such as the current-tenant accessor be resolved
        // outside any request, and they are disposed when the method returns.
        using var scope = ServiceScopeFactory.CreateScope();

        // The tenant change is held by a using declaration, so the user lookup runs inside the
        // context's tenant. It is disposed before the scope, in reverse order.
        using var _ = scope.ServiceProvider.GetRequiredService<ICurrentTenant>().Change(context.TenantId);
        var userLookupService = scope.ServiceProvider.GetRequiredService<IExternalUserLookupServiceProvider>();
        var user = context.UserId.HasValue
            ? await userLookupService.FindByIdAsync(context.UserId.Value)
            : await userLookupService.FindByUserNameAsync("admin");

        // A user who is found but has no email also falls back to the configured default.
        return user?.Email ?? EmailOptions.DefaultReceiveEmail;
    }

    /// <summary>
    /// Looks up a localized string by name, formatting it with args, in the resource this class was
    /// given.
    /// </summary>
    protected string L(string name, params object[] args)
    {
        return StringLocalizer[name, args].Value;
    }
}
