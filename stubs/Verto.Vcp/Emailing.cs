// Stand-in for Verto.Vcp emailing: an in-memory queue, no mail server.
using Verto.Vcp.Modularity;

namespace Verto.Vcp.Emailing;

public class VcpEmailingModule : VcpModule;

public interface IEmailSender
{
    Task QueueAsync(string to, string subject, string body);
}

public record QueuedEmail(string To, string Subject, string Body);

public class InMemoryEmailSender : IEmailSender
{
    public List<QueuedEmail> Emails { get; } = [];

    public Task QueueAsync(string to, string subject, string body)
    {
        Emails.Add(new(to, subject, body));
        return Task.CompletedTask;
    }
}
