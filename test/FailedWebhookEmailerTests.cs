/*
 * Tests the webhook emailing module end to end. Each test starts the module with settings under
 * Webhooks:Emailing, passes a failure context to every registered FailedWebhookSubscriber, and
 * inspects the emails held by the in-memory sender. Start stores the provider in a field that
 * HandleAsync reads, so a test must call Start first. xUnit builds a new class instance for each
 * test case, so no provider or email list is shared between cases.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Verto.Vcp.Emailing;
using Verto.Vcp.Modularity;
using Verto.Vcp.Users;
using Xunit;

namespace EvreVex.Vcp.Webhooks.Emailing.Tests;

public class FailedWebhookEmailerTests
{
    private static readonly Guid TenantA = Guid.NewGuid(), AnnId = Guid.NewGuid(), BobId = Guid.NewGuid();
    private ServiceProvider provider;

    /// <summary>
    /// Each "Key=value" setting is split on '=' and prefixed, so "Trigger=None" becomes the key
    /// Webhooks:Emailing:Trigger with the value None; only the text between the first and second
    /// '=' is kept as the value.
    /// </summary>
    private ServiceProvider Start(params string[] settings) => provider = new ServiceCollection().AddApplication<VcpWebhooksEmailingModule>(
        new ConfigurationBuilder().AddInMemoryCollection(settings.ToDictionary(s => "Webhooks:Emailing:" + s.Split('=')[0], s => s.Split('=')[1])).Build())
        .BuildServiceProvider();

    private async Task<List<QueuedEmail>> HandleAsync(FailedWebhookNotificationContext context)
    {
        // Every case uses the same exception message, which the first test looks for in the body.
        context.Exception = new Exception("Remote returned 503");
        foreach (var subscriber in provider.GetServices<FailedWebhookSubscriber>()) await subscriber.HandleAsync(context);
        // Returns the sender's live list, so it holds the emails from every subscriber run on this
        // provider.
        return ((InMemoryEmailSender)provider.GetRequiredService<IEmailSender>()).Emails;
    }

    [Fact]
    public async Task Failed_Webhook_Is_Emailed()
    {
        Start("IncludeErrorDetails=true");
        var email = Assert.Single(await HandleAsync(new()
            { WebhookName = "W1", LastAttempt = true, AlertEmail = " a@b ", Headers = new Dictionary<string, string> { ["X"] = "1" } }));

        // The padded alert address " a@b " is expected back trimmed.
        Assert.Equal(("a@b", "A webhook could not be delivered"), (email.To, email.Subject));
        // The body should name the webhook, list headers as "name: value", and carry the exception
        // text and a footer.
        foreach (var text in new[] { "failed to deliver", "W1", "X: 1", "Stack trace:", "System.Exception: Remote returned 503", "Copyright" })
            Assert.Contains(text, email.Body);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public async Task Options_Replace_Texts_And_Gate_Error_Details(bool sendStackTrace)
    {
        Start($"SendStackTrace={sendStackTrace}", "DefaultTitle=T1", "DefaultContentHeader=H1", "DefaultContentFooter=F1");
        var email = Assert.Single(await HandleAsync(new() { AlertEmail = "a@b", LastAttempt = true }));

        Assert.Equal("T1", email.Subject);
        Assert.Contains("<p>H1</p>", email.Body);
        // The footer paragraph followed by a single newline must end the body.
        Assert.EndsWith("<p>F1</p>\n", email.Body);
        // The stack trace section should appear exactly when SendStackTrace is true.
        Assert.Equal(sendStackTrace, email.Body.Contains("Stack trace:"));
    }

    /// <summary>
    /// Rows: with no Trigger, a last attempt is emailed; LastFailure skips an attempt that is not
    /// the last; None sends nothing, even on the last attempt; EveryFailure sends on an attempt
    /// that is not the last.
    /// </summary>
    [Theory]
    [InlineData(null, true, 1)]
    [InlineData("LastFailure", false, 0)]
    [InlineData("None", true, 0)]
    [InlineData("EveryFailure", false, 1)]
    public async Task Trigger_Decides_Whether_To_Send(string trigger, bool lastAttempt, int count)
    {
        Start(trigger == null ? [] : ["Trigger=" + trigger]);

        Assert.Equal(count, (await HandleAsync(new() { AlertEmail = "a@b", LastAttempt = lastAttempt })).Count);
    }

    /// <summary>
    /// Rows: in tenant A with no user, the tenant's "admin" gets the email; Ann gets her own
    /// address; Bob belongs to another tenant, so the expected receiver is DefaultReceiveEmail;
    /// with no tenant and no default set, no email is expected. AlertEmail is left unset.
    /// </summary>
    [Theory]
    [InlineData(false, null, "admin@a")]
    [InlineData(false, "ann", "ann@a")]
    [InlineData(false, "bob", "default@x")]
    [InlineData(true, null, null)]
    public async Task Receiver_Is_The_Tenants_User_Or_Admin_Else_The_Default(bool otherTenant, string user, string to)
    {
        ((InMemoryUserStore)Start(to == null ? [] : ["DefaultReceiveEmail=default@x"]).GetRequiredService<IExternalUserLookupServiceProvider>()).Users.AddRange(
            new(Guid.NewGuid(), TenantA, "admin", "admin@a"), new(AnnId, TenantA, "ann", "ann@a"), new(BobId, Guid.NewGuid(), "bob", "bob@b"));

        var emails = await HandleAsync(new() { TenantId = otherTenant ? null : TenantA, UserId = user == "ann" ? AnnId : user == "bob" ? BobId : null, LastAttempt = true });

        // SingleOrDefault yields a null address when no email was queued, matching the last row,
        // and throws if more than one was queued.
        Assert.Equal(to, emails.SingleOrDefault()?.To);
    }
}
